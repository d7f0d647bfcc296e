///<summary>
///  This is the windows class that displays and allows the control of the main GARMENIX DC Load Controller.
///</summary>


#region Using Definitions
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using NationalInstruments.NI4882;
using System.Management;
using System.Net.NetworkInformation;
using System.IO.Ports;
using System.Windows.Forms;
using System.Media;
using System.Security.Cryptography;
using System.Management.Instrumentation;
using System.Windows.Media;
using Microsoft.Win32;
#endregion

namespace WelsaLix
{
    /// <summary>
    /// Interaction logic for MainTab.xaml
    /// </summary>
    public partial class MainTab : Window
    {
        /// <summary>
        /// Refreshes the front-panel controls of one load-module slot, numbered 1 to 4, from either
        /// the instrument or the values cached in globalVar. When iInterfaceBus is above zero, it
        /// selects the module with CHAN commands and reads the mode, dynamic, range, level, load
        /// and preset replies through wrCommand. Otherwise it rebuilds the same reply codes from
        /// the cached button flags and mode strings. Those codes then set the slot's mode label,
        /// its LED fills and the colours of its LOAD and Preset buttons. Only the bus path writes
        /// the replies back into globalVar, so the offline path shows whatever an earlier bus
        /// refresh stored.
        /// </summary>
        public void QueryInitState(int slot)
        {
            // These reply codes start at defaults that stay in force whenever a query is skipped.
            // For example, rRangeModule stays "1" when the mode is not "0", so the range LED is
            // painted grey and the cached range flag ends up false.
            string module, rConfigModule, rModeModule, rDynModule, rRangeModule, rLevelModule, rLoadModule, rPresetModule;
            rConfigModule = "1"; 
            rModeModule = "0";
            rDynModule = "0";
            rRangeModule = "1";
            rLevelModule = "0";
            rLoadModule = "0";
            rPresetModule = "0"; 
            // Dual modules get separate copies for channel A and channel B. On the bus path both
            // channels are read, and both are stored into the cache at the end, not only the
            // channel shown on the panel.
            string rModeModuleA = "0";
            string rDynModuleA = "0";
            string rRangeModuleA = "1";
            string rLevelModuleA = "0";
            string rLoadModuleA = "0";
            string rPresetModuleA = "0";
            string rModeModuleB = "0";
            string rDynModuleB = "0";
            string rRangeModuleB = "1";
            string rLevelModuleB = "0";
            string rLoadModuleB = "0";
            string rPresetModuleB = "0"; 

            // wrCommand is not a local variable, so each refresh replaces the command object held
            // on the window. Any other member that uses wrCommand afterwards gets this new
            // instance.
            wrCommand = new CommClass.procCommands();

             // module is the slot as text; slot 3 gives "3". It is appended to the CHAN commands
             // and compared with "1" to "4" further down, so a slot outside 1 to 4 passes through
             // every panel-update branch without a match.
             module = (slot).ToString();

             // A slot whose model string is "NULL" is treated as empty and left alone. There is no
             // bus traffic, no UI change and no cache write for it.
             if (globalVar.sModelStr[slot] != "NULL")
             {
                 // The remote indicators and the dual-measurement button are handled only when an
                 // interface bus is in use.
                 if (globalVar.iInterfaceBus > 0)
                 {
                     // Each case shows the remote indicator for its own slot. A single-channel
                     // module gets one label; otherwise the A and B labels are shown and the
                     // measurement option is read from the registry.
                     switch (slot)
                     {
                         case 1:
                             // Only iDisplayModule 1 takes the single-label branch, and any other
                             // value shows the A and B labels. Later code syncs the radio buttons
                             // only for the value 2, so a value other than 1 or 2 shows dual
                             // labels but leaves the radio buttons untouched.
                             if (globalVar.iDisplayModule[slot] == 1)
                             {
                                 this.lblREMs1.Visibility = Visibility.Visible;
                             }
                             else
                             {
                                 this.lblREMd1A.Visibility = Visibility.Visible;
                                 this.lblREMd1B.Visibility = Visibility.Visible;
                                 if (globalVar.iInterfaceBus > 0)
                                 {
                                     string subkeyA = "ConfigModule1A";
                                     // Both registry reads store into the same iMeasOptSelected
                                     // element. The read under ConfigModule1B comes second, so its
                                     // value is the one the button and the later check see. A
                                     // missing setting reads as "1", and a non-numeric one makes
                                     // int.Parse throw out of this method before any panel update.
                                     globalVar.iMeasOptSelected[slot] = int.Parse((RegClass.registryCall.GetSetting(subkeyA, "TwoChanMeasOpt", "1")));
                                     string subkeyB = "ConfigModule1B";
                                     globalVar.iMeasOptSelected[slot] = int.Parse((RegClass.registryCall.GetSetting(subkeyB, "TwoChanMeasOpt", "1")));
                                     // Only option 2 makes the dual-measurement button visible;
                                     // any other value, including the default 1, hides it.
                                     btnSetDualMeas1.Visibility = globalVar.iMeasOptSelected[slot] == 2 ? Visibility.Visible : Visibility.Hidden;
                                 }
                             }
                             break;
                         case 2:
                             // Slot 2 follows the slot 1 pattern with its own REM labels, registry
                             // subkeys and btnSetDualMeas2.
                             if (globalVar.iDisplayModule[slot] == 1)
                             {
                                 this.lblREMs2.Visibility = Visibility.Visible;
                             }
                             else
                             {
                                 this.lblREMd2A.Visibility = Visibility.Visible;
                                 this.lblREMd2B.Visibility = Visibility.Visible;
                                 if (globalVar.iInterfaceBus > 0)
                                 {
                                     string subkeyA = "ConfigModule2A";
                                     // As for slot 1, the ConfigModule2B value read next replaces
                                     // this one in iMeasOptSelected[2].
                                     globalVar.iMeasOptSelected[slot] = int.Parse((RegClass.registryCall.GetSetting(subkeyA, "TwoChanMeasOpt", "1")));
                                     string subkeyB = "ConfigModule2B";
                                     globalVar.iMeasOptSelected[slot] = int.Parse((RegClass.registryCall.GetSetting(subkeyB, "TwoChanMeasOpt", "1")));
                                     btnSetDualMeas2.Visibility = globalVar.iMeasOptSelected[slot] == 2 ? Visibility.Visible : Visibility.Hidden;
                                 }
                             }
                             break;
                         case 3:
                             // Slot 3 uses the same steps with lblREMs3, the ConfigModule3A/3B
                             // subkeys and btnSetDualMeas3.
                             if (globalVar.iDisplayModule[slot] == 1)
                             {
                                 this.lblREMs3.Visibility = Visibility.Visible;
                             }
                             else
                             {
                                 this.lblREMd3A.Visibility = Visibility.Visible;
                                 this.lblREMd3B.Visibility = Visibility.Visible;
                                 if (globalVar.iInterfaceBus > 0)
                                 {
                                     string subkeyA = "ConfigModule3A";
                                     // The later ConfigModule3B read overwrites this value before
                                     // btnSetDualMeas3 is shown or hidden.
                                     globalVar.iMeasOptSelected[slot] = int.Parse((RegClass.registryCall.GetSetting(subkeyA, "TwoChanMeasOpt", "1")));
                                     string subkeyB = "ConfigModule3B";
                                     globalVar.iMeasOptSelected[slot] = int.Parse((RegClass.registryCall.GetSetting(subkeyB, "TwoChanMeasOpt", "1")));
                                     btnSetDualMeas3.Visibility = globalVar.iMeasOptSelected[slot] == 2 ? Visibility.Visible : Visibility.Hidden;
                                 }
                             }
                             break;
                         case 4:
                             // Slot 4 mirrors the other cases with its own labels, the
                             // ConfigModule4A/4B subkeys and btnSetDualMeas4.
                             if (globalVar.iDisplayModule[slot] == 1)
                             {
                                 this.lblREMs4.Visibility = Visibility.Visible;
                             }
                             else
                             {
                                 this.lblREMd4A.Visibility = Visibility.Visible;
                                 this.lblREMd4B.Visibility = Visibility.Visible;
                                 if (globalVar.iInterfaceBus > 0)
                                 {
                                     string subkeyA = "ConfigModule4A";
                                     // The ConfigModule4B read that follows decides the final
                                     // iMeasOptSelected[4] value.
                                     globalVar.iMeasOptSelected[slot] = int.Parse((RegClass.registryCall.GetSetting(subkeyA, "TwoChanMeasOpt", "1")));
                                     string subkeyB = "ConfigModule4B";
                                     globalVar.iMeasOptSelected[slot] = int.Parse((RegClass.registryCall.GetSetting(subkeyB, "TwoChanMeasOpt", "1")));
                                     btnSetDualMeas4.Visibility = globalVar.iMeasOptSelected[slot] == 2 ? Visibility.Visible : Visibility.Hidden;
                                 }
                             }
                             break;
                     }
                     // For a single-channel module, iMeasOptSelected is not reread in this call,
                     // so this test uses whatever value earlier code left for the slot. When
                     // option 2 is active and measurement is not paused, the start flag is cleared
                     // first, before toggleDualMeasButton and setPauseMeasureState run.
                     if(globalVar.iMeasOptSelected[slot] == 2 && !globalVar.bPauseMeasurement[slot])
                     {
                         globalVar.bStartDualMeasIsPressed[slot] = false;
                         toggleDualMeasButton(slot);
                         setPauseMeasureState(slot, false);
                     }
                 }

                 if (globalVar.iInterfaceBus > 0)
                 {
                     // Selecting the module first lets CHAN? answer for this slot. The reply, for
                     // example "2A" for a dual module on channel A, replaces the default in
                     // rConfigModule. The write status is kept in sIoStatus and is not checked
                     // here.
                     globalVar.sIoStatus = wrCommand.WriteData(0, "CHAN " + module + "\n");
                     rConfigModule = wrCommand.QueryData(0, "CHAN?\n");
                 }
                 else
                 {
                     // Without a bus, the channel string is rebuilt from the cached selection;
                     // slot 2 with iChannelSelected 1 gives "2A". The comparisons below then leave
                     // the selection as it was. A single-channel module keeps the default "1",
                     // which is never compared for it.
                     if (globalVar.iDisplayModule[slot] == 2)
                     {
                         if (globalVar.iChannelSelected[slot] == 1)
                             rConfigModule = slot + "A";
                         else
                             rConfigModule = slot + "B";
                     }
                 }

                 // The radio buttons and iChannelSelected are synced from rConfigModule only for
                 // dual modules, in the block for the matching module number.
                 if (module == "1")
                 {
                     if (globalVar.iDisplayModule[slot] == 2)
                     {
                         // Matching is exact string equality. A reply of "1B" checks B and stores
                         // channel 2. Any reply that is neither "1A" nor "1B", such as one with
                         // trailing whitespace, leaves both radio buttons unchecked yet still
                         // stores channel 2, because only "1A" yields 1.
                         rBtnChanA1.IsChecked = (rConfigModule == "1A") ? true : false;
                         rBtnChanB1.IsChecked = (rConfigModule == "1B") ? true : false;
                         globalVar.iChannelSelected[slot] = rConfigModule == "1A" ? 1 : 2;
                     }
                 }
                 else if (module == "2")
                 {
                     if (globalVar.iDisplayModule[slot] == 2)
                     {
                         // Same sync for slot 2: "2A" selects channel 1, and anything else selects
                         // channel 2.
                         rBtnChanA2.IsChecked = (rConfigModule == "2A") ? true : false;
                         rBtnChanB2.IsChecked = (rConfigModule == "2B") ? true : false;
                         globalVar.iChannelSelected[slot] = rConfigModule == "2A" ? 1 : 2;
                     }
                 }
                 else if (module == "3")
                 {
                     if (globalVar.iDisplayModule[slot] == 2)
                     {
                         // Slot 3 sync; rBtnChanA3 set here is what the bus-path label code checks
                         // later in this call.
                         rBtnChanA3.IsChecked = (rConfigModule == "3A") ? true : false;
                         rBtnChanB3.IsChecked = (rConfigModule == "3B") ? true : false;
                         globalVar.iChannelSelected[slot] = rConfigModule == "3A" ? 1 : 2;
                     }
                 }
                 else if (module == "4")
                 {
                     if (globalVar.iDisplayModule[slot] == 2)
                     {
                         // Slot 4 sync, with the same exact-match rule as the other slots.
                         rBtnChanA4.IsChecked = (rConfigModule == "4A") ? true : false;
                         rBtnChanB4.IsChecked = (rConfigModule == "4B") ? true : false;
                         globalVar.iChannelSelected[slot] = rConfigModule == "4A" ? 1 : 2; 
                     }
                 }

                 // Bus path: the display codes come straight from instrument replies.
                 if (globalVar.iInterfaceBus > 0)
                 {
                    // For a single-channel module, the queries answer for the module just selected
                    // with CHAN. RANG? is sent only when the mode reply is exactly "0"; in any
                    // other mode, range keeps its default "1".
                    if (globalVar.iDisplayModule[slot] == 1)
                    {
                        rModeModule = wrCommand.QueryData(0, "MODE?\n");
                        rDynModule = wrCommand.QueryData(0, "DYN?\n");
                        if (rModeModule == "0")
                            rRangeModule = wrCommand.QueryData(0, "RANG?\n");
                        rLevelModule = wrCommand.QueryData(0, "LEV?\n");
                        rLoadModule = wrCommand.QueryData(0, "LOAD?\n");
                        rPresetModule = wrCommand.QueryData(0, "PRES?\n");
                    }
                    else
                    {
                        // Each channel is selected before its own block of queries. The code
                        // relies on every query answering for the channel named by the preceding
                        // CHAN write, so reordering these writes would mix up the A and B replies.
                        globalVar.sIoStatus = wrCommand.WriteData(0, "CHAN " + module + "A" + "\n");
                        rModeModuleA = wrCommand.QueryData(0, "MODE?\n");
                        rDynModuleA = wrCommand.QueryData(0, "DYN?\n");
                        // As in the single-channel case, channel A's range is queried only in mode
                        // "0"; otherwise rRangeModuleA stays "1".
                        if (rModeModuleA == "0")
                            rRangeModuleA = wrCommand.QueryData(0, "RANG?\n");
                        rLevelModuleA = wrCommand.QueryData(0, "LEV?\n");
                        rLoadModuleA = wrCommand.QueryData(0, "LOAD?\n");
                        rPresetModuleA = wrCommand.QueryData(0, "PRES?\n");
                        // After this write the instrument is left on channel B whatever
                        // iChannelSelected says, since nothing in this method switches it back.
                        globalVar.sIoStatus = wrCommand.WriteData(0, "CHAN " + module + "B" + "\n");
                        rModeModuleB = wrCommand.QueryData(0, "MODE?\n");
                        rDynModuleB = wrCommand.QueryData(0, "DYN?\n");
                        // Channel B's range query is likewise limited to mode "0".
                        if (rModeModuleB == "0")
                            rRangeModuleB = wrCommand.QueryData(0, "RANG?\n");
                        rLevelModuleB = wrCommand.QueryData(0, "LEV?\n");
                        rLoadModuleB = wrCommand.QueryData(0, "LOAD?\n");
                        rPresetModuleB = wrCommand.QueryData(0, "PRES?\n");
                        // the panel shows the selected channel
                        bool bChanA = globalVar.iChannelSelected[slot] == 1;
                        // The choice follows iChannelSelected, which was just set from the CHAN?
                        // reply. For example, iChannelSelected 2 copies every B reply into the
                        // shared variables that drive the display.
                        rModeModule = bChanA ? rModeModuleA : rModeModuleB;
                        rDynModule = bChanA ? rDynModuleA : rDynModuleB;
                        rRangeModule = bChanA ? rRangeModuleA : rRangeModuleB;
                        rLevelModule = bChanA ? rLevelModuleA : rLevelModuleB;
                        rLoadModule = bChanA ? rLoadModuleA : rLoadModuleB;
                        rPresetModule = bChanA ? rPresetModuleA : rPresetModuleB;
                    }
                 }
                 else
                 {
                     // Offline, the reply codes are rebuilt from the cached flags using the
                     // encoding the bus path stores: range true becomes "2" and false "1", each
                     // other flag becomes "1" or "0", and the mode string is copied as is.
                     if (globalVar.iDisplayModule[slot] == 1)
                     {
                         rModeModule = globalVar.sMode[slot];
                         rDynModule = globalVar.bDYNIsButtonPressed[slot] ? "1" : "0";
                         rRangeModule = globalVar.bRngIsButtonPressed[slot] ? "2" : "1";
                         rLevelModule = globalVar.bLVLIsButtonPressed[slot] ? "1" : "0";
                         rLoadModule = globalVar.bLdIsButtonPressed[slot] ? "1" : "0";
                         rPresetModule = globalVar.bPsIsButtonPressed[slot] ? "1" : "0";
                     }
                     else
                     {
                         // For a dual module, only the selected channel's cache feeds the shared
                         // display variables.
                         if (globalVar.iChannelSelected[slot] == 1)
                         {
                             rModeModule = globalVar.sModeA[slot];
                             rDynModule = globalVar.bDYNIsButtonPressedA[slot] ? "1" : "0";
                             rRangeModule = globalVar.bRngIsButtonPressedA[slot] ? "2" : "1";
                             rLevelModule = globalVar.bLVLIsButtonPressedA[slot] ? "1" : "0";
                             rLoadModule = globalVar.bLdIsButtonPressedA[slot] ? "1" : "0";
                             rPresetModule = globalVar.bPsIsButtonPressedA[slot] ? "1" : "0";
                         }
                         else
                         {
                             rModeModule = globalVar.sModeB[slot];
                             rDynModule = globalVar.bDYNIsButtonPressedB[slot] ? "1" : "0";
                             rRangeModule = globalVar.bRngIsButtonPressedB[slot] ? "2" : "1";
                             rLevelModule = globalVar.bLVLIsButtonPressedB[slot] ? "1" : "0";
                             rLoadModule = globalVar.bLdIsButtonPressedB[slot] ? "1" : "0";
                             rPresetModule = globalVar.bPsIsButtonPressedB[slot] ? "1" : "0";
                         }
                     }
                     // Offline only: a cached mode "4" is kept just for the eight listed model
                     // strings. For any other model it is lowered to "3" and written back to the
                     // cache entry it came from, so later offline refreshes read "3" as well. The
                     // bus path has no such check and shows whatever mode the instrument reports.
                     if (rModeModule == "4")
                     {
                         if (!((globalVar.sModelStr[slot] == "41D3024") ||
                           (globalVar.sModelStr[slot] == "41D5012") ||
                           (globalVar.sModelStr[slot] == "41D5024") ||
                           (globalVar.sModelStr[slot] == "42D5003") ||
                           (globalVar.sModelStr[slot] == "41D3002") ||
                           (globalVar.sModelStr[slot] == "41D5002") ||
                           (globalVar.sModelStr[slot] == "41D1020") ||
                           (globalVar.sModelStr[slot] == "42D5006")))
                         {
                             rModeModule = "3";
                             // The write-back goes to sMode for a single module, and otherwise to
                             // sModeA or sModeB according to the selected channel, which is the
                             // same array the value was read from.
                             if (globalVar.iDisplayModule[slot] == 1)
                                 globalVar.sMode[slot] = "3";
                             else
                             {
                                 if (globalVar.iChannelSelected[slot] == 1)
                                     globalVar.sModeA[slot] = "3";
                                 else
                                     globalVar.sModeB[slot] = "3";
                             }
                         }
                     }
                 }

                 // Slot-specific UI update. The four module blocks run the same logic and differ
                 // only in which controls they touch, so a change to the mapping has to be
                 // repeated in each block.
                 if (module == "1")
                 {
                     // On the bus path only one mode label changes: the single label, or for a
                     // dual module the A or B label picked by the checked radio button. Codes map
                     // 0 to CC, 1 to CR, 2 to CV, 3 to CP and 4 to LED; any other reply leaves the
                     // label as it was.
                     if (globalVar.iInterfaceBus > 0)
                     {
                         if (rModeModule == "0")
                         {
                             if (globalVar.iDisplayModule[slot] == 1)
                                 this.lblModeS1.Content = "CC";
                             else if (rBtnChanA1.IsChecked == true)
                                 this.lblModeD1A.Content = "CC";
                             else this.lblModeD1B.Content = "CC";
                         }   
                         else if (rModeModule == "1")
                         {
                             if (globalVar.iDisplayModule[slot] == 1)
                                 this.lblModeS1.Content = "CR";
                             else if (rBtnChanA1.IsChecked == true)
                                 this.lblModeD1A.Content = "CR";
                             else this.lblModeD1B.Content = "CR";
                         }
                         else if (rModeModule == "2")
                         {
                             if (globalVar.iDisplayModule[slot] == 1)
                                 this.lblModeS1.Content = "CV";
                             else if (rBtnChanA1.IsChecked == true)
                                 this.lblModeD1A.Content = "CV";
                             else this.lblModeD1B.Content = "CV";
                         }
                         else if (rModeModule == "3")
                         {
                             if (globalVar.iDisplayModule[slot] == 1)
                                 this.lblModeS1.Content = "CP";
                             else if (rBtnChanA1.IsChecked == true)
                                 this.lblModeD1A.Content = "CP";
                             else this.lblModeD1B.Content = "CP";
                         }
                         else if (rModeModule == "4")
                         {
                             if (globalVar.iDisplayModule[slot] == 1)
                                 this.lblModeS1.Content = "LED";
                             else if (rBtnChanA1.IsChecked == true)
                                 this.lblModeD1A.Content = "LED";
                             else this.lblModeD1B.Content = "LED";
                         }
                     }
                     else
                     {
                         // Offline, a single module takes its label from rModeModule after the
                         // mode "4" adjustment above, so an unlisted model shows CP instead of
                         // LED.
                         if (globalVar.iDisplayModule[slot] == 1)
                         {
                             if (rModeModule == "0")
                                 this.lblModeS1.Content = "CC";
                             else if (rModeModule == "1")
                                 this.lblModeS1.Content = "CR";
                             else if (rModeModule == "2")
                                 this.lblModeS1.Content = "CV";
                             else if (rModeModule == "3")
                                 this.lblModeS1.Content = "CP";
                             else if (rModeModule == "4")
                                 this.lblModeS1.Content = "LED";
                         }
                         else
                         {
                             // Offline dual modules redraw both the A and B labels straight from
                             // sModeA and sModeB instead of from rModeModule, so the unselected
                             // channel's label is refreshed as well. The selected channel's entry
                             // already includes any change from "4" to "3" made above.
                             if (globalVar.sModeA[slot] == "0")
                                 this.lblModeD1A.Content = "CC";
                             else if (globalVar.sModeA[slot] == "1")
                                 this.lblModeD1A.Content = "CR";
                             else if (globalVar.sModeA[slot] == "2")
                                 this.lblModeD1A.Content = "CV";
                             else if (globalVar.sModeA[slot] == "3")
                                 this.lblModeD1A.Content = "CP";
                             else if (globalVar.sModeA[slot] == "4")
                                 this.lblModeD1A.Content = "LED";
                             if (globalVar.sModeB[slot] == "0")
                                 this.lblModeD1B.Content = "CC";
                             else if (globalVar.sModeB[slot] == "1")
                                 this.lblModeD1B.Content = "CR";
                             else if (globalVar.sModeB[slot] == "2")
                                 this.lblModeD1B.Content = "CV";
                             else if (globalVar.sModeB[slot] == "3")
                                 this.lblModeD1B.Content = "CP";
                             else if (globalVar.sModeB[slot] == "4")
                                 this.lblModeD1B.Content = "LED";
                         }
                     }

                     // LED fills: "1" lights the LED green (#00b400) and "0" turns it grey
                     // (#c3c3c3). Any other reply, such as an empty or error string, leaves the
                     // previous fill in place.
                     if (rDynModule == "1")
                         this.ledDYN1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b400"));
                     else if (rDynModule == "0")
                         this.ledDYN1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c3c3c3"));

                     // Range uses "2" for on and "1" for off, matching how bRngIsButtonPressed is
                     // encoded when read offline and when written back at the end.
                     if (rRangeModule == "2")
                         this.ledRng1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b400"));
                     else if (rRangeModule == "1")
                         this.ledRng1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c3c3c3"));

                     // The level LED uses the plain "1"/"0" on and off codes.
                     if (rLevelModule == "1")
                         this.ledLVL1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b400"));
                     else if (rLevelModule == "0")
                         this.ledLVL1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c3c3c3"));
                    
                     // LOAD on paints the button yellow with grey text, and LOAD off paints it
                     // dark grey with white text. Unknown replies keep the current colours.
                     if (rLoadModule == "1")
                     {
                         this.btnLOAD1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                         this.btnLOAD1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                     }
                     else if (rLoadModule == "0")
                     {
                         this.btnLOAD1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#727272"));
                         this.btnLOAD1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                     }

                     // Preset on uses the same yellow as LOAD on, but Preset off is orange where
                     // LOAD off is dark grey.
                     if (rPresetModule == "1")
                     {
                         this.btnPreset1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                         this.btnPreset1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                     }
                     else if (rPresetModule == "0")
                     {
                         this.btnPreset1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffa500"));
                         this.btnPreset1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                     }
                 }
                 else if (module == "2")
                 {
                     // The module 2 block is bound to lblModeS2, lblModeD2A, lblModeD2B and
                     // rBtnChanA2.
                     if (globalVar.iInterfaceBus > 0)
                     {
                         if (rModeModule == "0")
                         {
                             // IsChecked is a nullable bool, so comparing it with true sends an
                             // unchecked or indeterminate rBtnChanA2 to the channel B label.
                             if (globalVar.iDisplayModule[slot] == 1)
                                 this.lblModeS2.Content = "CC";
                             else if (rBtnChanA2.IsChecked == true)
                                 this.lblModeD2A.Content = "CC";
                             else this.lblModeD2B.Content = "CC";
                         }   
                         else if (rModeModule == "1")
                         {
                             if (globalVar.iDisplayModule[slot] == 1)
                                 this.lblModeS2.Content = "CR";
                             else if (rBtnChanA2.IsChecked == true)
                                 this.lblModeD2A.Content = "CR";
                             else this.lblModeD2B.Content = "CR";
                         }
                         else if (rModeModule == "2")
                         {
                             if (globalVar.iDisplayModule[slot] == 1)
                                 this.lblModeS2.Content = "CV";
                             else if (rBtnChanA2.IsChecked == true)
                                 this.lblModeD2A.Content = "CV";
                             else this.lblModeD2B.Content = "CV";
                         }
                         else if (rModeModule == "3")
                         {
                             if (globalVar.iDisplayModule[slot] == 1)
                                 this.lblModeS2.Content = "CP";
                             else if (rBtnChanA2.IsChecked == true)
                                 this.lblModeD2A.Content = "CP";
                             else this.lblModeD2B.Content = "CP";
                         }
                         else if (rModeModule == "4")
                         {
                             if (globalVar.iDisplayModule[slot] == 1)
                                 this.lblModeS2.Content = "LED";
                             else if (rBtnChanA2.IsChecked == true)
                                 this.lblModeD2A.Content = "LED";
                             else this.lblModeD2B.Content = "LED";
                         }
                     }
                     else
                     {
                         // Offline slot 2 single-channel label, taken from the adjusted
                         // rModeModule.
                         if (globalVar.iDisplayModule[slot] == 1)
                         {
                             if (rModeModule == "0")
                                 this.lblModeS2.Content = "CC";
                             else if (rModeModule == "1")
                                 this.lblModeS2.Content = "CR";
                             else if (rModeModule == "2")
                                 this.lblModeS2.Content = "CV";
                             else if (rModeModule == "3")
                                 this.lblModeS2.Content = "CP";
                             else if (rModeModule == "4")
                                 this.lblModeS2.Content = "LED";
                         }
                         else
                         {
                             // Both channel labels of slot 2 come from the cache; an entry outside
                             // "0" to "4" leaves that label untouched.
                             if (globalVar.sModeA[slot] == "0")
                                 this.lblModeD2A.Content = "CC";
                             else if (globalVar.sModeA[slot] == "1")
                                 this.lblModeD2A.Content = "CR";
                             else if (globalVar.sModeA[slot] == "2")
                                 this.lblModeD2A.Content = "CV";
                             else if (globalVar.sModeA[slot] == "3")
                                 this.lblModeD2A.Content = "CP";
                             else if (globalVar.sModeA[slot] == "4")
                                 this.lblModeD2A.Content = "LED";
                             if (globalVar.sModeB[slot] == "0")
                                 this.lblModeD2B.Content = "CC";
                             else if (globalVar.sModeB[slot] == "1")
                                 this.lblModeD2B.Content = "CR";
                             else if (globalVar.sModeB[slot] == "2")
                                 this.lblModeD2B.Content = "CV";
                             else if (globalVar.sModeB[slot] == "3")
                                 this.lblModeD2B.Content = "CP";
                             else if (globalVar.sModeB[slot] == "4")
                                 this.lblModeD2B.Content = "LED";
                         }
                     }

                     // Each fill builds a new SolidColorBrush from a hex string through
                     // ColorConverter, whose object result is cast to Color.
                     if (rDynModule == "1")
                         this.ledDYN2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b400"));
                     else if (rDynModule == "0")
                         this.ledDYN2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c3c3c3"));

                     // The slot 2 range LED also goes grey on a bus refresh in a mode other than
                     // "0", because rRangeModule then keeps its default "1".
                     if (rRangeModule == "2")
                         this.ledRng2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b400"));
                     else if (rRangeModule == "1")
                         this.ledRng2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c3c3c3"));

                     if (rLevelModule == "1")
                         this.ledLVL2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b400"));
                     else if (rLevelModule == "0")
                         this.ledLVL2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c3c3c3"));

                     // The slot 2 LOAD button uses the same two colour states as slot 1.
                     if (rLoadModule == "1")
                     {
                         this.btnLOAD2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                         this.btnLOAD2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                     }
                     else if (rLoadModule == "0")
                     {
                         this.btnLOAD2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#727272"));
                         this.btnLOAD2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                     }

                     // Slot 2 Preset colours: yellow when on, orange when off.
                     if (rPresetModule == "1")
                     {
                         this.btnPreset2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                         this.btnPreset2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                     }
                     else if (rPresetModule == "0")
                     {
                         this.btnPreset2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffa500"));
                         this.btnPreset2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                     }
                 }
                 else if (module == "3")
                 {
                     // Module 3 block. On the bus path, rBtnChanA3 and rModeModule were both
                     // derived from the same CHAN? reply, so the label chosen here matches the
                     // channel whose replies are being shown.
                     if (globalVar.iInterfaceBus > 0)
                     {
                         if (rModeModule == "0")
                         {
                             if (globalVar.iDisplayModule[slot] == 1)
                                 this.lblModeS3.Content = "CC";
                             else if (rBtnChanA3.IsChecked == true)
                                 this.lblModeD3A.Content = "CC";
                             else this.lblModeD3B.Content = "CC";
                         }   
                         else if (rModeModule == "1")
                         {
                             if (globalVar.iDisplayModule[slot] == 1)
                                 this.lblModeS3.Content = "CR";
                             else if (rBtnChanA3.IsChecked == true)
                                 this.lblModeD3A.Content = "CR";
                             else this.lblModeD3B.Content = "CR";
                         }
                         else if (rModeModule == "2")
                         {
                             if (globalVar.iDisplayModule[slot] == 1)
                                 this.lblModeS3.Content = "CV";
                             else if (rBtnChanA3.IsChecked == true)
                                 this.lblModeD3A.Content = "CV";
                             else this.lblModeD3B.Content = "CV";
                         }
                         else if (rModeModule == "3")
                         {
                             if (globalVar.iDisplayModule[slot] == 1)
                                 this.lblModeS3.Content = "CP";
                             else if (rBtnChanA3.IsChecked == true)
                                 this.lblModeD3A.Content = "CP";
                             else this.lblModeD3B.Content = "CP";
                         }
                         else if (rModeModule == "4")
                         {
                             if (globalVar.iDisplayModule[slot] == 1)
                                 this.lblModeS3.Content = "LED";
                             else if (rBtnChanA3.IsChecked == true)
                                 this.lblModeD3A.Content = "LED";
                             else this.lblModeD3B.Content = "LED";
                         }
                     }
                     else
                     {
                         // Offline slot 3 single-channel mode label.
                         if (globalVar.iDisplayModule[slot] == 1)
                         {
                             if (rModeModule == "0")
                                 this.lblModeS3.Content = "CC";
                             else if (rModeModule == "1")
                                 this.lblModeS3.Content = "CR";
                             else if (rModeModule == "2")
                                 this.lblModeS3.Content = "CV";
                             else if (rModeModule == "3")
                                 this.lblModeS3.Content = "CP";
                             else if (rModeModule == "4")
                                 this.lblModeS3.Content = "LED";
                         }
                         else
                         {
                             // Offline slot 3 channel A label from sModeA, followed by channel B
                             // from sModeB.
                             if (globalVar.sModeA[slot] == "0")
                                 this.lblModeD3A.Content = "CC";
                             else if (globalVar.sModeA[slot] == "1")
                                 this.lblModeD3A.Content = "CR";
                             else if (globalVar.sModeA[slot] == "2")
                                 this.lblModeD3A.Content = "CV";
                             else if (globalVar.sModeA[slot] == "3")
                                 this.lblModeD3A.Content = "CP";
                             else if (globalVar.sModeA[slot] == "4")
                                 this.lblModeD3A.Content = "LED";
                             if (globalVar.sModeB[slot] == "0")
                                 this.lblModeD3B.Content = "CC";
                             else if (globalVar.sModeB[slot] == "1")
                                 this.lblModeD3B.Content = "CR";
                             else if (globalVar.sModeB[slot] == "2")
                                 this.lblModeD3B.Content = "CV";
                             else if (globalVar.sModeB[slot] == "3")
                                 this.lblModeD3B.Content = "CP";
                             else if (globalVar.sModeB[slot] == "4")
                                 this.lblModeD3B.Content = "LED";
                         }
                     }

                     // The slot 3 dynamic LED reflects rDynModule, which for a dual module holds
                     // only the selected channel's reply.
                     if (rDynModule == "1")
                         this.ledDYN3.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b400"));
                     else if (rDynModule == "0")
                         this.ledDYN3.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c3c3c3"));

                     // Slot 3 range LED, where "2" means on.
                     if (rRangeModule == "2")
                         this.ledRng3.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b400"));
                     else if (rRangeModule == "1")
                         this.ledRng3.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c3c3c3"));

                     // Slot 3 level LED.
                     if (rLevelModule == "1")
                         this.ledLVL3.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b400"));
                     else if (rLevelModule == "0")
                         this.ledLVL3.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c3c3c3"));

                     // Slot 3 LOAD button colours.
                     if (rLoadModule == "1")
                     {
                         this.btnLOAD3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                         this.btnLOAD3.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                     }
                     else if (rLoadModule == "0")
                     {
                         this.btnLOAD3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#727272"));
                         this.btnLOAD3.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                     }

                     // Slot 3 Preset button colours.
                     if (rPresetModule == "1")
                     {
                         this.btnPreset3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                         this.btnPreset3.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                     }
                     else if (rPresetModule == "0")
                     {
                         this.btnPreset3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffa500"));
                         this.btnPreset3.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                     }
                 }
                 else if (module == "4")
                 {
                     // Module 4 is the last branch; a slot number above 4 matches none of these
                     // blocks, so no control is updated for it.
                     if (globalVar.iInterfaceBus > 0)
                     {
                         if (rModeModule == "0")
                         {
                             // Bus-path mode label for slot 4, picked by iDisplayModule and then
                             // by rBtnChanA4.
                             if (globalVar.iDisplayModule[slot] == 1)
                                 this.lblModeS4.Content = "CC";
                             else if (rBtnChanA4.IsChecked == true)
                                 this.lblModeD4A.Content = "CC";
                             else this.lblModeD4B.Content = "CC";
                         }   
                         else if (rModeModule == "1")
                         {
                             if (globalVar.iDisplayModule[slot] == 1)
                                 this.lblModeS4.Content = "CR";
                             else if (rBtnChanA4.IsChecked == true)
                                 this.lblModeD4A.Content = "CR";
                             else this.lblModeD4B.Content = "CR";
                         }
                         else if (rModeModule == "2")
                         {
                             if (globalVar.iDisplayModule[slot] == 1)
                                 this.lblModeS4.Content = "CV";
                             else if (rBtnChanA4.IsChecked == true)
                                 this.lblModeD4A.Content = "CV";
                             else this.lblModeD4B.Content = "CV";
                         }
                         else if (rModeModule == "3")
                         {
                             if (globalVar.iDisplayModule[slot] == 1)
                                 this.lblModeS4.Content = "CP";
                             else if (rBtnChanA4.IsChecked == true)
                                 this.lblModeD4A.Content = "CP";
                             else this.lblModeD4B.Content = "CP";
                         }
                         else if (rModeModule == "4")
                         {
                             if (globalVar.iDisplayModule[slot] == 1)
                                 this.lblModeS4.Content = "LED";
                             else if (rBtnChanA4.IsChecked == true)
                                 this.lblModeD4A.Content = "LED";
                             else this.lblModeD4B.Content = "LED";
                         }
                     }
                     else
                     {
                         // Offline slot 4 single-channel mode label.
                         if (globalVar.iDisplayModule[slot] == 1)
                         {
                             if (rModeModule == "0")
                                 this.lblModeS4.Content = "CC";
                             else if (rModeModule == "1")
                                 this.lblModeS4.Content = "CR";
                             else if (rModeModule == "2")
                                 this.lblModeS4.Content = "CV";
                             else if (rModeModule == "3")
                                 this.lblModeS4.Content = "CP";
                             else if (rModeModule == "4")
                                 this.lblModeS4.Content = "LED";
                         }
                         else
                         {
                             // Offline slot 4 dual labels, both taken from the cache arrays.
                             if (globalVar.sModeA[slot] == "0")
                                 this.lblModeD4A.Content = "CC";
                             else if (globalVar.sModeA[slot] == "1")
                                 this.lblModeD4A.Content = "CR";
                             else if (globalVar.sModeA[slot] == "2")
                                 this.lblModeD4A.Content = "CV";
                             else if (globalVar.sModeA[slot] == "3")
                                 this.lblModeD4A.Content = "CP";
                             else if (globalVar.sModeA[slot] == "4")
                                 this.lblModeD4A.Content = "LED";
                             if (globalVar.sModeB[slot] == "0")
                                 this.lblModeD4B.Content = "CC";
                             else if (globalVar.sModeB[slot] == "1")
                                 this.lblModeD4B.Content = "CR";
                             else if (globalVar.sModeB[slot] == "2")
                                 this.lblModeD4B.Content = "CV";
                             else if (globalVar.sModeB[slot] == "3")
                                 this.lblModeD4B.Content = "CP";
                             else if (globalVar.sModeB[slot] == "4")
                                 this.lblModeD4B.Content = "LED";
                         }
                     }

                     // Slot 4 dynamic LED.
                     if (rDynModule == "1")
                         this.ledDYN4.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b400"));
                     else if (rDynModule == "0")
                         this.ledDYN4.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c3c3c3"));

                     // Slot 4 range LED, using the "2"/"1" encoding.
                     if (rRangeModule == "2")
                         this.ledRng4.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b400"));
                     else if (rRangeModule == "1")
                         this.ledRng4.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c3c3c3"));

                     // Slot 4 level LED.
                     if (rLevelModule == "1")
                         this.ledLVL4.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b400"));
                     else if (rLevelModule == "0")
                         this.ledLVL4.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c3c3c3"));

                     // Slot 4 LOAD button colours.
                     if (rLoadModule == "1")
                     {
                         this.btnLOAD4.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                         this.btnLOAD4.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                     }
                     else if (rLoadModule == "0")
                     {
                         this.btnLOAD4.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#727272"));
                         this.btnLOAD4.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                     }

                     // Slot 4 Preset button colours.
                     if (rPresetModule == "1")
                     {
                         this.btnPreset4.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                         this.btnPreset4.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                     }
                     else if (rPresetModule == "0")
                     {
                         this.btnPreset4.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffa500"));
                         this.btnPreset4.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                     }
                 }

                 // Only bus refreshes write the cache back; the offline path took its values from
                 // this cache.
                 if (globalVar.iInterfaceBus > 0)
                 {
                    if (globalVar.iDisplayModule[slot] == 1)
                    {
                        // Each flag is true only for its exact "on" code, so an empty or
                        // unexpected reply stores false. sMode keeps the raw reply text, including
                        // any value outside "0" to "4".
                        globalVar.bDYNIsButtonPressed[slot] = (rDynModule == "1" ? true : false) ;
                        globalVar.bRngIsButtonPressed[slot] = (rRangeModule == "2" ? true : false);
                        globalVar.bLVLIsButtonPressed[slot] = (rLevelModule == "1" ? true : false);
                        globalVar.bLdIsButtonPressed[slot] = (rLoadModule == "1" ? true : false);
                        globalVar.bPsIsButtonPressed[slot] = (rPresetModule == "1" ? true : false);
                        globalVar.sMode[slot] = rModeModule;
                    }
                    else
                    {
                        // The channel A and B caches are filled from their own replies rather than
                        // from the shared display variables, so both stay current even though the
                        // panel shows only one channel. A channel whose mode was not "0" stores a
                        // false range flag, because its range code stayed at the default "1".
                        globalVar.bDYNIsButtonPressedA[slot] = (rDynModuleA == "1" ? true : false);
                        globalVar.bRngIsButtonPressedA[slot] = (rRangeModuleA == "2" ? true : false);
                        globalVar.bLVLIsButtonPressedA[slot] = (rLevelModuleA == "1" ? true : false);
                        globalVar.bLdIsButtonPressedA[slot] = (rLoadModuleA == "1" ? true : false);
                        globalVar.bPsIsButtonPressedA[slot] = (rPresetModuleA == "1" ? true : false);
                        globalVar.sModeA[slot] = rModeModuleA;
                        // Channel B is stored with the same encoding as A: range true only for
                        // "2", and every other flag true only for "1".
                        globalVar.bDYNIsButtonPressedB[slot] = (rDynModuleB == "1" ? true : false);
                        globalVar.bRngIsButtonPressedB[slot] = (rRangeModuleB == "2" ? true : false);
                        globalVar.bLVLIsButtonPressedB[slot] = (rLevelModuleB == "1" ? true : false);
                        globalVar.bLdIsButtonPressedB[slot] = (rLoadModuleB == "1" ? true : false);
                        globalVar.bPsIsButtonPressedB[slot] = (rPresetModuleB == "1" ? true : false);
                        globalVar.sModeB[slot] = rModeModuleB;
                    }
                 }
             }
    }
    }
}
