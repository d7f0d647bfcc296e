/*
 * Refreshes the on-screen panel for one module slot. It either asks the instrument for the slot's
 * state or reads the state cached in globalVar. When globalVar.iInterfaceBus is above zero,
 * UpdateMainFrame sends a CHAN command for the slot and then queries channel, mode, dynamic,
 * range, level, load and preset state; it draws these and writes them back into the per-slot
 * globalVar arrays. Otherwise it reads those arrays and only draws. globalVar.iDisplayModule[slot]
 * picks single (1) or dual (2) layout, and in dual layout globalVar.iChannelSelected[slot] (1 for
 * A, otherwise B) picks the A or B arrays. Each of the four slots has its own named controls, so
 * every drawing step is repeated once per slot.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WelsaLix
{
    /// <summary>
    /// Interaction logic for MainTab.xaml
    /// </summary>
    public partial class MainTab : Window
    {
        /// <summary>
        /// Takes a slot number that indexes the globalVar arrays and picks the matching controls.
        /// It returns nothing: all results land in control properties and globalVar fields. A value
        /// outside 1 to 4 matches no switch case and no modSelect branch, so no controls change. On
        /// the bus path, though, the CHAN write, the queries and the write-back at the end still
        /// run for that index.
        /// </summary>
        public void UpdateMainFrame(int slot)
        {
            // Defaults kept when nothing overwrites them. n is the mode code; s, x, a and p are
            // on/off flags as "1" or "0"; t is "2" for the range flag set and "1" for clear; y
            // holds the channel answer. On the bus path t keeps "1" whenever the mode is not "0",
            // because the range is queried only in that mode.
            string n = "0", s = "0", t = "1", x = "0", y = "1", a = "0", p = "0";

            // A new command object is stored in the wrCommand field on every call, even when the
            // slot turns out to be empty and nothing else runs.
            wrCommand = new CommClass.procCommands();
            // The slot as text, used both in the CHAN command and to pick which slot's controls to
            // draw; for slot 3 it is "3".
            string modSelect = slot.ToString();

            // A model string of exactly "NULL" skips the whole refresh, leaving every control and
            // globalVar field untouched.
            if (globalVar.sModelStr[slot] != "NULL")
            {
                // Label visibility and the two-channel measurement option are handled only on the
                // bus path; the cached path goes straight to the channel step.
                if (globalVar.iInterfaceBus > 0)
                {
                    // Each case shows either the single-layout label or both dual-layout labels
                    // for its slot. The cases differ only in control names and registry section
                    // names.
                    switch (slot)
                    {
                        case 1:
                            // Single layout only makes its one label visible and reads no registry
                            // setting, so iMeasOptSelected[slot] keeps its earlier value for the
                            // check after the switch.
                            if (globalVar.iDisplayModule[slot] == 1) lblREMs1.Visibility = System.Windows.Visibility.Visible;
                            else
                            {
                                // Any iDisplayModule value other than 1 takes this dual branch and
                                // shows both channel labels.
                                lblREMd1A.Visibility = System.Windows.Visibility.Visible;
                                lblREMd1B.Visibility = System.Windows.Visibility.Visible;

                                if (globalVar.iInterfaceBus > 0)
                                {
                                    string sectionName = "ConfigModule1A";
                                    // Reads TwoChanMeasOpt from the A section, passing "1" as the
                                    // third argument. Int32.Parse throws on text that is not a
                                    // whole number, which would stop the refresh at this point.
                                    globalVar.iMeasOptSelected[slot] = Int32.Parse(RegClass.registryCall.GetSetting(sectionName, "TwoChanMeasOpt", "1"));

                                    sectionName = "ConfigModule1B";
                                    // Written into the same array element as the A read, so the
                                    // value stored last, from the B section, is the one the
                                    // visibility test and the check after the switch use.
                                    globalVar.iMeasOptSelected[slot] = Int32.Parse(RegClass.registryCall.GetSetting(sectionName, "TwoChanMeasOpt", "1"));

                                    // An option of 2 shows the dual-measurement button for slot 1;
                                    // any other value hides it, and Hidden keeps the button's
                                    // layout space.
                                    if (globalVar.iMeasOptSelected[slot] == 2) btnSetDualMeas1.Visibility = System.Windows.Visibility.Visible;
                                    else btnSetDualMeas1.Visibility = System.Windows.Visibility.Hidden;
                                }
                            }
                            break;
                        // Same steps as slot 1, with slot 2 labels, the ConfigModule2A and
                        // ConfigModule2B sections and btnSetDualMeas2.
                        case 2:
                            if (globalVar.iDisplayModule[slot] == 1) lblREMs2.Visibility = System.Windows.Visibility.Visible;
                            else
                            {
                                lblREMd2A.Visibility = System.Windows.Visibility.Visible;
                                lblREMd2B.Visibility = System.Windows.Visibility.Visible;

                                if (globalVar.iInterfaceBus > 0)
                                {
                                    string sectionName = "ConfigModule2A";
                                    globalVar.iMeasOptSelected[slot] = Int32.Parse(RegClass.registryCall.GetSetting(sectionName, "TwoChanMeasOpt", "1"));

                                    sectionName = "ConfigModule2B";
                                    globalVar.iMeasOptSelected[slot] = Int32.Parse(RegClass.registryCall.GetSetting(sectionName, "TwoChanMeasOpt", "1"));

                                    if (globalVar.iMeasOptSelected[slot] == 2) btnSetDualMeas2.Visibility = System.Windows.Visibility.Visible;
                                    else btnSetDualMeas2.Visibility = System.Windows.Visibility.Hidden;
                                }
                            }
                            break;
                        // Same steps as slot 1, with slot 3 labels, the ConfigModule3A and
                        // ConfigModule3B sections and btnSetDualMeas3.
                        case 3:
                            if (globalVar.iDisplayModule[slot] == 1) lblREMs3.Visibility = System.Windows.Visibility.Visible;
                            else
                            {
                                lblREMd3A.Visibility = System.Windows.Visibility.Visible;
                                lblREMd3B.Visibility = System.Windows.Visibility.Visible;

                                if (globalVar.iInterfaceBus > 0)
                                {
                                    string sectionName = "ConfigModule3A";
                                    globalVar.iMeasOptSelected[slot] = Int32.Parse(RegClass.registryCall.GetSetting(sectionName, "TwoChanMeasOpt", "1"));

                                    sectionName = "ConfigModule3B";
                                    globalVar.iMeasOptSelected[slot] = Int32.Parse(RegClass.registryCall.GetSetting(sectionName, "TwoChanMeasOpt", "1"));

                                    if (globalVar.iMeasOptSelected[slot] == 2) btnSetDualMeas3.Visibility = System.Windows.Visibility.Visible;
                                    else btnSetDualMeas3.Visibility = System.Windows.Visibility.Hidden;
                                }
                            }
                            break;
                        // Same steps as slot 1, with slot 4 labels, the ConfigModule4A and
                        // ConfigModule4B sections and btnSetDualMeas4.
                        case 4:
                            if (globalVar.iDisplayModule[slot] == 1) lblREMs4.Visibility = System.Windows.Visibility.Visible;
                            else
                            {
                                lblREMd4A.Visibility = System.Windows.Visibility.Visible;
                                lblREMd4B.Visibility = System.Windows.Visibility.Visible;

                                if (globalVar.iInterfaceBus > 0)
                                {
                                    string sectionName = "ConfigModule4A";
                                    globalVar.iMeasOptSelected[slot] = Int32.Parse(RegClass.registryCall.GetSetting(sectionName, "TwoChanMeasOpt", "1"));

                                    sectionName = "ConfigModule4B";
                                    globalVar.iMeasOptSelected[slot] = Int32.Parse(RegClass.registryCall.GetSetting(sectionName, "TwoChanMeasOpt", "1"));

                                    if (globalVar.iMeasOptSelected[slot] == 2) btnSetDualMeas4.Visibility = System.Windows.Visibility.Visible;
                                    else btnSetDualMeas4.Visibility = System.Windows.Visibility.Hidden;
                                }
                            }
                            break;
                    }

                    // Runs for either layout once the switch is done, using whatever option value
                    // the array now holds. It fires only when that value is 2 and the slot is not
                    // paused.
                    if ((globalVar.iMeasOptSelected[slot] == 2) && (!(globalVar.bPauseMeasurement[slot])))
                    {
                        // The pressed flag is cleared before toggleDualMeasButton and
                        // setPauseMeasureState run, so both calls see it as false; keep this order
                        // when changing these lines.
                        globalVar.bStartDualMeasIsPressed[slot] = false;
                        toggleDualMeasButton(slot);
                        setPauseMeasureState(slot, false);
                    }
                }

                // On the bus path the slot is selected on the instrument before anything is read.
                // The later MODE?, DYN? and other queries carry no slot number, so they rely on
                // this command having been sent first.
                if (globalVar.iInterfaceBus > 0)
                {
                    // The command text is "CHAN " plus the slot and a newline, e.g. "CHAN 2\n".
                    // The write result is kept in globalVar.sIoStatus and is not examined in this
                    // method.
                    globalVar.sIoStatus = wrCommand.WriteData(0, "CHAN " + modSelect + "\n");
                    // The answer is kept as returned and later compared by exact string equality
                    // with forms such as "2A" or "2B"; text in any other form matches neither.
                    y = wrCommand.QueryData(0, "CHAN?\n");
                }

                else
                {
                    // Without a bus, y is built from the stored channel choice, and only in dual
                    // layout. For slot 3, iChannelSelected 1 gives "3A" and any other value gives
                    // "3B", so the radio-button step below sees the same form a device answer
                    // would have.
                    if (globalVar.iDisplayModule[slot] == 2)
                    {
                        if (globalVar.iChannelSelected[slot] == 1) y = slot.ToString() + "A";
                        else y = slot.ToString() + "B";
                    }
                }

                // Sets the A and B radio buttons from y, only in dual layout. Exactly one is
                // checked when y matches, and neither when it matches neither form.
                if (modSelect == "1")
                {
                    if (globalVar.iDisplayModule[slot] == 2)
                    {
                        // The ternaries assign plain true or false to the nullable IsChecked
                        // property, so neither button is ever left in the indeterminate state
                        // here.
                        rBtnChanA1.IsChecked = (y == "1A") ? true : false;
                        rBtnChanB1.IsChecked = (y == "1B") ? true : false;

                        // The choice becomes 1 only for an exact "1A"; every other answer,
                        // unexpected ones included, becomes 2, meaning channel B. On the cached
                        // path this rewrites the value y was built from.
                        globalVar.iChannelSelected[slot] = (y == "1A") ? 1 : 2;
                    }
                }
                else if (modSelect == "2")
                {
                    if (globalVar.iDisplayModule[slot] == 2)
                    {
                        rBtnChanA2.IsChecked = (y == "2A") ? true : false;
                        rBtnChanB2.IsChecked = (y == "2B") ? true : false;

                        globalVar.iChannelSelected[slot] = (y == "2A") ? 1 : 2;
                    }
                }
                else if (modSelect == "3")
                {
                    if (globalVar.iDisplayModule[slot] == 2)
                    {
                        rBtnChanA3.IsChecked = (y == "3A") ? true : false;
                        rBtnChanB3.IsChecked = (y == "3B") ? true : false;

                        globalVar.iChannelSelected[slot] = (y == "3A") ? 1 : 2;
                    }
                }
                else if (modSelect == "4")
                {
                    if (globalVar.iDisplayModule[slot] == 2)
                    {
                        rBtnChanA4.IsChecked = (y == "4A") ? true : false;
                        rBtnChanB4.IsChecked = (y == "4B") ? true : false;

                        globalVar.iChannelSelected[slot] = (y == "4A") ? 1 : 2;
                    }
                }

                // Collects the six display values: from the instrument on the bus path, from
                // globalVar otherwise.
                if (globalVar.iInterfaceBus > 0)
                {
                    // Each query goes to address 0 with a newline-terminated command, and the
                    // returned text is kept as is. The answers are only compared as strings later,
                    // never parsed, so an unexpected answer leaves the matching control unchanged
                    // and stores false for its flag.
                    n = wrCommand.QueryData(0, "MODE?\n");
                    s = wrCommand.QueryData(0, "DYN?\n");
                    // The range is asked only when the mode answer is "0"; in every other mode t
                    // stays "1" and the range indicator is drawn off.
                    if (n == "0") t = wrCommand.QueryData(0, "RANG?\n");
                    x = wrCommand.QueryData(0, "LEV?\n");
                    a = wrCommand.QueryData(0, "LOAD?\n");
                    p = wrCommand.QueryData(0, "PRES?\n");
                }
                else
                {
                    // Single layout reads the unsuffixed arrays; dual layout reads the A or B set
                    // chosen by iChannelSelected, with 1 meaning A and any other value B.
                    if (globalVar.iDisplayModule[slot] == 1)
                    {
                        n = globalVar.sMode[slot];
                        s = (globalVar.bDYNIsButtonPressed[slot]) ? "1" : "0";
                        // The range flag maps to "2" when set and "1" when clear, while the other
                        // flags map to "1" and "0"; the drawing and write-back steps use these
                        // same pairs.
                        t = (globalVar.bRngIsButtonPressed[slot]) ? "2" : "1";
                        x = (globalVar.bLVLIsButtonPressed[slot]) ? "1" : "0";
                        a = (globalVar.bLdIsButtonPressed[slot]) ? "1" : "0";
                        p = (globalVar.bPsIsButtonPressed[slot]) ? "1" : "0";
                    }
                    else
                    {
                        // Channel A's stored mode and flags are used when channel 1 is selected.
                        if (globalVar.iChannelSelected[slot] == 1)
                        {
                            n = globalVar.sModeA[slot];
                            s = (globalVar.bDYNIsButtonPressedA[slot]) ? "1" : "0";
                            t = (globalVar.bRngIsButtonPressedA[slot]) ? "2" : "1";
                            x = (globalVar.bLVLIsButtonPressedA[slot]) ? "1" : "0";
                            a = (globalVar.bLdIsButtonPressedA[slot]) ? "1" : "0";
                            p = (globalVar.bPsIsButtonPressedA[slot]) ? "1" : "0";
                        }
                        else
                        {
                            // Any selection other than 1 reads channel B's stored mode and flags.
                            n = globalVar.sModeB[slot];
                            s = (globalVar.bDYNIsButtonPressedB[slot]) ? "1" : "0";
                            t = (globalVar.bRngIsButtonPressedB[slot]) ? "2" : "1";
                            x = (globalVar.bLVLIsButtonPressedB[slot]) ? "1" : "0";
                            a = (globalVar.bLdIsButtonPressedB[slot]) ? "1" : "0";
                            p = (globalVar.bPsIsButtonPressedB[slot]) ? "1" : "0";
                        }
                    }

                    // On the cached path only, mode "4" is kept just for the eight model strings
                    // listed. For any other model it becomes "3", and the bus path passes a device
                    // answer of "4" through unchanged.
                    if (n == "4")
                    {
                        // The negated test is true when the slot's model string equals none of the
                        // eight listed values.
                        if (!(((globalVar.sModelStr[slot] == "41D3024") ||
                              (globalVar.sModelStr[slot] == "41D5012") ||
                              (globalVar.sModelStr[slot] == "41D5024") ||
                              (globalVar.sModelStr[slot] == "42D5003") ||
                              (globalVar.sModelStr[slot] == "41D3002") ||
                              (globalVar.sModelStr[slot] == "41D5002") ||
                              (globalVar.sModelStr[slot] == "41D1020")) ||
                              (globalVar.sModelStr[slot] == "42D5006")))
                        {
                            // Changes the local copy used for drawing the single-layout label.
                            n = "3";
                            // The stored mode is also set to "3", in the same array the value was
                            // read from. This matters in dual layout, where the labels below are
                            // drawn from sModeA and sModeB rather than from n.
                            if (globalVar.iDisplayModule[slot] == 1) globalVar.sMode[slot] = "3";
                            else
                            {
                                if (globalVar.iChannelSelected[slot] == 1) globalVar.sModeA[slot] = "3";
                                else globalVar.sModeB[slot] = "3";
                            }
                        }
                    }
                }

                // Draws slot 1: its mode label, three indicator fills and the load and preset
                // button colours.
                if (modSelect == "1")
                {
                    // Example: in dual layout on the bus path, a channel answer of "1B", mode "1"
                    // and dynamic "1" check rBtnChanB1 and set iChannelSelected to 2. Then
                    // lblModeD1B shows CR, ledDYN1 turns green, and the write-back stores sModeB
                    // "1" and bDYNIsButtonPressedB true.
                    if (globalVar.iInterfaceBus > 0)
                    {
                        // Mode codes map to label text as "0" CC, "1" CR, "2" CV, "3" CP and "4"
                        // LED; any other answer leaves the label as it was.
                        if (n == "0")
                        {
                            if (globalVar.iDisplayModule[slot] == 1) lblModeS1.Content = "CC";
                            else 
                            {
                                // In dual layout only the label of the channel whose radio button
                                // was just set from y is written, since the bus answers describe
                                // that channel alone. When neither button is checked, IsChecked ==
                                // true fails and channel B's label is written.
                                if (rBtnChanA1.IsChecked == true) lblModeD1A.Content = "CC";
                                else lblModeD1B.Content = "CC";
                            }
                        }
                        else if (n == "1")
                        {
                            if (globalVar.iDisplayModule[slot] == 1) lblModeS1.Content = "CR";
                            else
                            {
                                if (rBtnChanA1.IsChecked == true) lblModeD1A.Content = "CR";
                                else lblModeD1B.Content = "CR";
                            }
                        }
                        else if (n == "2")
                        {
                            if (globalVar.iDisplayModule[slot] == 1) lblModeS1.Content = "CV";
                            else
                            {
                                if (rBtnChanA1.IsChecked == true) lblModeD1A.Content = "CV";
                                else lblModeD1B.Content = "CV";
                            }
                        }
                        else if (n == "3")
                        {
                            if (globalVar.iDisplayModule[slot] == 1) lblModeS1.Content = "CP";
                            else
                            {
                                if (rBtnChanA1.IsChecked == true) lblModeD1A.Content = "CP";
                                else lblModeD1B.Content = "CP";
                            }
                        }
                        else if (n == "4")
                        {
                            if (globalVar.iDisplayModule[slot] == 1) lblModeS1.Content = "LED";
                            else
                            {
                                if (rBtnChanA1.IsChecked == true) lblModeD1A.Content = "LED";
                                else lblModeD1B.Content = "LED";
                            }
                        }
                    }
                    else
                    {
                        // Without a bus, single layout draws from n, which already reflects any
                        // change of mode "4" to "3".
                        if (globalVar.iDisplayModule[slot] == 1)
                        {
                            if (n == "0") lblModeS1.Content = "CC";
                            else if (n == "1") lblModeS1.Content = "CR";
                            else if (n == "2") lblModeS1.Content = "CV";
                            else if (n == "3") lblModeS1.Content = "CP";
                            else if (n == "4") lblModeS1.Content = "LED";
                        }
                        else
                        {
                            // Dual layout redraws both channel labels from their stored modes
                            // whichever channel is selected, so the unselected channel's label is
                            // refreshed as well.
                            if (globalVar.sModeA[slot] == "0") lblModeD1A.Content = "CC";
                            else if (globalVar.sModeA[slot] == "1") lblModeD1A.Content = "CR";
                            else if (globalVar.sModeA[slot] == "2") lblModeD1A.Content = "CV";
                            else if (globalVar.sModeA[slot] == "3") lblModeD1A.Content = "CP";
                            else if (globalVar.sModeA[slot] == "4") lblModeD1A.Content = "LED";

                            if (globalVar.sModeB[slot] == "0") lblModeD1B.Content = "CC";
                            else if (globalVar.sModeB[slot] == "1") lblModeD1B.Content = "CR";
                            else if (globalVar.sModeB[slot] == "2") lblModeD1B.Content = "CV";
                            else if (globalVar.sModeB[slot] == "3") lblModeD1B.Content = "CP";
                            else if (globalVar.sModeB[slot] == "4") lblModeD1B.Content = "LED";
                        }
                    }

                    // Indicators use #00b400 (green) for the on value and #c3c3c3 (grey) for the
                    // off value; any other text leaves the fill as it was. A new brush is built on
                    // every refresh.
                    if (s == "1") ledDYN1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b400"));
                    else if (s == "0") ledDYN1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c3c3c3"));

                    // Range uses "2" as on and "1" as off, matching how t was set.
                    if (t == "2") ledRng1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b400"));
                    else if (t == "1") ledRng1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c3c3c3"));

                    // Level uses "1" as on and "0" as off, like the dynamic indicator.
                    if (x == "1") ledLVL1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b400"));
                    else if (x == "0") ledLVL1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c3c3c3"));

                    // An active load paints the button #ffff00 with #a2a2a2 text; inactive gives
                    // #727272 with white text. Other values of a leave the button's colours
                    // unchanged.
                    if (a == "1")
                    {
                        btnLOAD1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                        btnLOAD1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                    }
                    else if (a == "0")
                    {
                        btnLOAD1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#727272"));
                        btnLOAD1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }

                    // Preset active uses the same colours as an active load.
                    if (p == "1")
                    {
                        btnPreset1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                        btnPreset1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                    }
                    else if (p == "0") 
                    {
                        // Inactive preset differs from inactive load: the background is #ffa500,
                        // not #727272.
                        btnPreset1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffa500"));
                        btnPreset1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                }

                else if (modSelect == "2")
                {
                    // Same drawing as slot 1, with the slot 2 label, indicator and button
                    // controls.
                    if (globalVar.iInterfaceBus > 0)
                    {
                        if (n == "0")
                        {
                            if (globalVar.iDisplayModule[slot] == 1) lblModeS2.Content = "CC";
                            else
                            {
                                if (rBtnChanA2.IsChecked == true) lblModeD2A.Content = "CC";
                                else lblModeD2B.Content = "CC";
                            }
                        }
                        else if (n == "1")
                        {
                            if (globalVar.iDisplayModule[slot] == 1) lblModeS2.Content = "CR";
                            else
                            {
                                if (rBtnChanA2.IsChecked == true) lblModeD2A.Content = "CR";
                                else lblModeD2B.Content = "CR";
                            }
                        }
                        else if (n == "2")
                        {
                            if (globalVar.iDisplayModule[slot] == 1) lblModeS2.Content = "CV";
                            else
                            {
                                if (rBtnChanA2.IsChecked == true) lblModeD2A.Content = "CV";
                                else lblModeD2B.Content = "CV";
                            }
                        }
                        else if (n == "3")
                        {
                            if (globalVar.iDisplayModule[slot] == 1) lblModeS2.Content = "CP";
                            else
                            {
                                if (rBtnChanA2.IsChecked == true) lblModeD2A.Content = "CP";
                                else lblModeD2B.Content = "CP";
                            }
                        }
                        else if (n == "4")
                        {
                            if (globalVar.iDisplayModule[slot] == 1) lblModeS2.Content = "LED";
                            else
                            {
                                if (rBtnChanA2.IsChecked == true) lblModeD2A.Content = "LED";
                                else lblModeD2B.Content = "LED";
                            }
                        }
                    }
                    else
                    {
                        if (globalVar.iDisplayModule[slot] == 1)
                        {
                            if (n == "0") lblModeS2.Content = "CC";
                            else if (n == "1") lblModeS2.Content = "CR";
                            else if (n == "2") lblModeS2.Content = "CV";
                            else if (n == "3") lblModeS2.Content = "CP";
                            else if (n == "4") lblModeS2.Content = "LED";
                        }
                        else
                        {
                            if (globalVar.sModeA[slot] == "0") lblModeD2A.Content = "CC";
                            else if (globalVar.sModeA[slot] == "1") lblModeD2A.Content = "CR";
                            else if (globalVar.sModeA[slot] == "2") lblModeD2A.Content = "CV";
                            else if (globalVar.sModeA[slot] == "3") lblModeD2A.Content = "CP";
                            else if (globalVar.sModeA[slot] == "4") lblModeD2A.Content = "LED";

                            if (globalVar.sModeB[slot] == "0") lblModeD2B.Content = "CC";
                            else if (globalVar.sModeB[slot] == "1") lblModeD2B.Content = "CR";
                            else if (globalVar.sModeB[slot] == "2") lblModeD2B.Content = "CV";
                            else if (globalVar.sModeB[slot] == "3") lblModeD2B.Content = "CP";
                            else if (globalVar.sModeB[slot] == "4") lblModeD2B.Content = "LED";
                        }
                    }

                    if (s == "1") ledDYN2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b400"));
                    else if (s == "0") ledDYN2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c3c3c3"));

                    if (t == "2") ledRng2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b400"));
                    else if (t == "1") ledRng2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c3c3c3"));

                    if (x == "1") ledLVL2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b400"));
                    else if (x == "0") ledLVL2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c3c3c3"));

                    if (a == "1")
                    {
                        btnLOAD2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                        btnLOAD2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                    }
                    else if (a == "0")
                    {
                        btnLOAD2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#727272"));
                        btnLOAD2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }

                    if (p == "1")
                    {
                        btnPreset2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                        btnPreset2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                    }
                    else if (p == "0")
                    {
                        btnPreset2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffa500"));
                        btnPreset2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                }

                else if (modSelect == "3")
                {
                    // Same drawing as slot 1, with the slot 3 label, indicator and button
                    // controls.
                    if (globalVar.iInterfaceBus > 0)
                    {
                        if (n == "0")
                        {
                            if (globalVar.iDisplayModule[slot] == 1) lblModeS3.Content = "CC";
                            else
                            {
                                if (rBtnChanA3.IsChecked == true) lblModeD3A.Content = "CC";
                                else lblModeD3B.Content = "CC";
                            }
                        }
                        else if (n == "1")
                        {
                            if (globalVar.iDisplayModule[slot] == 1) lblModeS3.Content = "CR";
                            else
                            {
                                if (rBtnChanA3.IsChecked == true) lblModeD3A.Content = "CR";
                                else lblModeD3B.Content = "CR";
                            }
                        }
                        else if (n == "2")
                        {
                            if (globalVar.iDisplayModule[slot] == 1) lblModeS3.Content = "CV";
                            else
                            {
                                if (rBtnChanA3.IsChecked == true) lblModeD3A.Content = "CV";
                                else lblModeD3B.Content = "CV";
                            }
                        }
                        else if (n == "3")
                        {
                            if (globalVar.iDisplayModule[slot] == 1) lblModeS3.Content = "CP";
                            else
                            {
                                if (rBtnChanA3.IsChecked == true) lblModeD3A.Content = "CP";
                                else lblModeD3B.Content = "CP";
                            }
                        }
                        else if (n == "4")
                        {
                            if (globalVar.iDisplayModule[slot] == 1) lblModeS3.Content = "LED";
                            else
                            {
                                if (rBtnChanA3.IsChecked == true) lblModeD3A.Content = "LED";
                                else lblModeD3B.Content = "LED";
                            }
                        }
                    }
                    else
                    {
                        if (globalVar.iDisplayModule[slot] == 1)
                        {
                            if (n == "0") lblModeS3.Content = "CC";
                            else if (n == "1") lblModeS3.Content = "CR";
                            else if (n == "2") lblModeS3.Content = "CV";
                            else if (n == "3") lblModeS3.Content = "CP";
                            else if (n == "4") lblModeS3.Content = "LED";
                        }
                        else
                        {
                            if (globalVar.sModeA[slot] == "0") lblModeD3A.Content = "CC";
                            else if (globalVar.sModeA[slot] == "1") lblModeD3A.Content = "CR";
                            else if (globalVar.sModeA[slot] == "2") lblModeD3A.Content = "CV";
                            else if (globalVar.sModeA[slot] == "3") lblModeD3A.Content = "CP";
                            else if (globalVar.sModeA[slot] == "4") lblModeD3A.Content = "LED";

                            if (globalVar.sModeB[slot] == "0") lblModeD3B.Content = "CC";
                            else if (globalVar.sModeB[slot] == "1") lblModeD3B.Content = "CR";
                            else if (globalVar.sModeB[slot] == "2") lblModeD3B.Content = "CV";
                            else if (globalVar.sModeB[slot] == "3") lblModeD3B.Content = "CP";
                            else if (globalVar.sModeB[slot] == "4") lblModeD3B.Content = "LED";
                        }
                    }

                    if (s == "1") ledDYN3.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b400"));
                    else if (s == "0") ledDYN3.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c3c3c3"));

                    if (t == "2") ledRng3.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b400"));
                    else if (t == "1") ledRng3.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c3c3c3"));

                    if (x == "1") ledLVL3.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b400"));
                    else if (x == "0") ledLVL3.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c3c3c3"));

                    if (a == "1")
                    {
                        btnLOAD3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                        btnLOAD3.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                    }
                    else if (a == "0")
                    {
                        btnLOAD3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#727272"));
                        btnLOAD3.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }

                    if (p == "1")
                    {
                        btnPreset3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                        btnPreset3.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                    }
                    else if (p == "0")
                    {
                        btnPreset3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffa500"));
                        btnPreset3.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                }

                else if (modSelect == "4")
                {
                    // Same drawing as slot 1, with the slot 4 label, indicator and button
                    // controls.
                    if (globalVar.iInterfaceBus > 0)
                    {
                        if (n == "0")
                        {
                            if (globalVar.iDisplayModule[slot] == 1) lblModeS4.Content = "CC";
                            else
                            {
                                if (rBtnChanA4.IsChecked == true) lblModeD4A.Content = "CC";
                                else lblModeD4B.Content = "CC";
                            }
                        }
                        else if (n == "1")
                        {
                            if (globalVar.iDisplayModule[slot] == 1) lblModeS4.Content = "CR";
                            else
                            {
                                if (rBtnChanA4.IsChecked == true) lblModeD4A.Content = "CR";
                                else lblModeD4B.Content = "CR";
                            }
                        }
                        else if (n == "2")
                        {
                            if (globalVar.iDisplayModule[slot] == 1) lblModeS4.Content = "CV";
                            else
                            {
                                if (rBtnChanA4.IsChecked == true) lblModeD4A.Content = "CV";
                                else lblModeD4B.Content = "CV";
                            }
                        }
                        else if (n == "3")
                        {
                            if (globalVar.iDisplayModule[slot] == 1) lblModeS4.Content = "CP";
                            else
                            {
                                if (rBtnChanA4.IsChecked == true) lblModeD4A.Content = "CP";
                                else lblModeD4B.Content = "CP";
                            }
                        }
                        else if (n == "4")
                        {
                            if (globalVar.iDisplayModule[slot] == 1) lblModeS4.Content = "LED";
                            else
                            {
                                if (rBtnChanA4.IsChecked == true) lblModeD4A.Content = "LED";
                                else lblModeD4B.Content = "LED";
                            }
                        }
                    }
                    else
                    {
                        if (globalVar.iDisplayModule[slot] == 1)
                        {
                            if (n == "0") lblModeS4.Content = "CC";
                            else if (n == "1") lblModeS4.Content = "CR";
                            else if (n == "2") lblModeS4.Content = "CV";
                            else if (n == "3") lblModeS4.Content = "CP";
                            else if (n == "4") lblModeS4.Content = "LED";
                        }
                        else
                        {
                            if (globalVar.sModeA[slot] == "0") lblModeD4A.Content = "CC";
                            else if (globalVar.sModeA[slot] == "1") lblModeD4A.Content = "CR";
                            else if (globalVar.sModeA[slot] == "2") lblModeD4A.Content = "CV";
                            else if (globalVar.sModeA[slot] == "3") lblModeD4A.Content = "CP";
                            else if (globalVar.sModeA[slot] == "4") lblModeD4A.Content = "LED";

                            if (globalVar.sModeB[slot] == "0") lblModeD4B.Content = "CC";
                            else if (globalVar.sModeB[slot] == "1") lblModeD4B.Content = "CR";
                            else if (globalVar.sModeB[slot] == "2") lblModeD4B.Content = "CV";
                            else if (globalVar.sModeB[slot] == "3") lblModeD4B.Content = "CP";
                            else if (globalVar.sModeB[slot] == "4") lblModeD4B.Content = "LED";
                        }
                    }

                    if (s == "1") ledDYN4.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b400"));
                    else if (s == "0") ledDYN4.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c3c3c3"));

                    if (t == "2") ledRng4.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b400"));
                    else if (t == "1") ledRng4.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c3c3c3"));

                    if (x == "1") ledLVL4.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b400"));
                    else if (x == "0") ledLVL4.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c3c3c3"));

                    if (a == "1")
                    {
                        btnLOAD4.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                        btnLOAD4.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                    }
                    else if (a == "0")
                    {
                        btnLOAD4.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#727272"));
                        btnLOAD4.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }

                    if (p == "1")
                    {
                        btnPreset4.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffff00"));
                        btnPreset4.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a2a2a2"));
                    }
                    else if (p == "0")
                    {
                        btnPreset4.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffa500"));
                        btnPreset4.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                }

                // Only the bus path writes back: the values just read from the instrument replace
                // the slot's stored flags and mode, so a later refresh without a bus shows them.
                // The cached path skips this step because its values came from these same fields.
                if (globalVar.iInterfaceBus > 0)
                {
                    // Single layout writes the unsuffixed arrays; dual layout writes the A or B
                    // set chosen by iChannelSelected, which the channel answer set above.
                    if (globalVar.iDisplayModule[slot] == 1)
                    {
                        // Each flag becomes true only for its exact on value, "1" or "2" for
                        // range; any other answer, an empty one included, stores false.
                        globalVar.bDYNIsButtonPressed[slot] = (s == "1") ? true : false;
                        // When the mode was not "0", t is still "1", so the range flag is stored
                        // as false.
                        globalVar.bRngIsButtonPressed[slot] = (t == "2") ? true : false;
                        globalVar.bLVLIsButtonPressed[slot] = (x == "1") ? true : false;
                        globalVar.bLdIsButtonPressed[slot] = (a == "1") ? true : false;
                        globalVar.bPsIsButtonPressed[slot] = (p == "1") ? true : false;
                        // The mode answer is stored as returned, with no check that it is one of
                        // "0" to "4" and without the "4" to "3" change the cached path applies.
                        globalVar.sMode[slot] = n;
                    }
                    else
                    {
                        // iChannelSelected 1 stores into the A arrays; any other value stores into
                        // the B arrays.
                        if (globalVar.iChannelSelected[slot] == 1)
                        {
                            globalVar.bDYNIsButtonPressedA[slot] = (s == "1") ? true : false;
                            globalVar.bRngIsButtonPressedA[slot] = (t == "2") ? true : false;
                            globalVar.bLVLIsButtonPressedA[slot] = (x == "1") ? true : false;
                            globalVar.bLdIsButtonPressedA[slot] = (a == "1") ? true : false;
                            globalVar.bPsIsButtonPressedA[slot] = (p == "1") ? true : false;
                            globalVar.sModeA[slot] = n;
                        }
                        else
                        {
                            // Channel B's flags are overwritten by the same rules as channel A's
                            // above.
                            globalVar.bDYNIsButtonPressedB[slot] = (s == "1") ? true : false;
                            globalVar.bRngIsButtonPressedB[slot] = (t == "2") ? true : false;
                            globalVar.bLVLIsButtonPressedB[slot] = (x == "1") ? true : false;
                            globalVar.bLdIsButtonPressedB[slot] = (a == "1") ? true : false;
                            globalVar.bPsIsButtonPressedB[slot] = (p == "1") ? true : false;
                            // Stores channel B's mode as the device returned it, the value that
                            // draws lblModeD1B to lblModeD4B on the next refresh without a bus.
                            globalVar.sModeB[slot] = n;
                        }
                    }
                }
            }
        }
    }
}
