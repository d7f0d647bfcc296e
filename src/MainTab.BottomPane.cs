/*
 * Handles the main window's bottom-pane buttons: switching to local, resetting with "*RST",
 * showing the remote labels, choosing a bank and state, storing them, showing system information
 * and switching all loads. The code works on slots 1 to 4 through the shared globalVar arrays. A
 * slot whose sModelStr is "NULL" is treated as empty, and iDisplayModule 1 marks a slot shown with
 * one label instead of an A/B pair. Instrument commands go through a fresh CommClass.procCommands
 * on address 0. Most handlers skip them when iInterfaceBus is 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;
using Microsoft.Win32;
using System.Management;

namespace WelsaLix
{
    /// <summary>
    /// Interaction logic for MainTab.xaml
    /// </summary>
    public partial class MainTab : Window
    {
        /// <summary>
        /// Stops the measurement timer and the four blinking displays, then hides the REM labels of
        /// each occupied slot. A single-label slot has one label to hide and the others have an A
        /// and a B label. SetRemoteDisplay shows the same labels again.
        /// </summary>
        private void LOCAL_Click(object sender, RoutedEventArgs e)
        {
            bmCmd = new BusClass.busMethods();
            bmCmd.SetLocal();
            measurementTimer.Stop();

            blinkingDisplay1.Stop();
            blinkingDisplay2.Stop();
            blinkingDisplay3.Stop();
            blinkingDisplay4.Stop();

            // Slots are numbered 1 to 4, so index 0 of the globalVar arrays is never read here.
            for (int i = 1; i < 5; i++)
            {
                if (globalVar.sModelStr[i] != "NULL")
                {
                    switch (i)
                    {
                        case 1:
                            if (globalVar.iDisplayModule[i] == 1)
                            {
                                lblREMs1.Visibility = Visibility.Hidden;
                            }
                            else
                            {
                                lblREMd1A.Visibility = Visibility.Hidden;
                                lblREMd1B.Visibility = Visibility.Hidden;
                            }
                            break;
                        case 2:
                            if (globalVar.iDisplayModule[i] == 1)
                            {
                                lblREMs2.Visibility = Visibility.Hidden;
                            }
                            else
                            {
                                lblREMd2A.Visibility = Visibility.Hidden;
                                lblREMd2B.Visibility = Visibility.Hidden;
                            }
                            break;
                        case 3:
                            if (globalVar.iDisplayModule[i] == 1)
                            {
                                lblREMs3.Visibility = Visibility.Hidden;
                            }
                            else
                            {
                                lblREMd3A.Visibility = Visibility.Hidden;
                                lblREMd3B.Visibility = Visibility.Hidden;
                            }
                            break;
                        case 4:
                            if (globalVar.iDisplayModule[i] == 1)
                            {
                                lblREMs4.Visibility = Visibility.Hidden;
                            }
                            else
                            {
                                lblREMd4A.Visibility = Visibility.Hidden;
                                lblREMd4B.Visibility = Visibility.Hidden;
                            }
                            break;
                    }
                }
            }

        }

        /// <summary>
        /// The wait cursor is set first because the sleep below blocks this handler's thread.
        /// Afterwards every slot's frame is rebuilt, and toggleAllLoadState gets false, the value
        /// btnAllLOAD passes for off.
        /// </summary>
        private void INIT_Click(object sender, RoutedEventArgs e)
        {
            wrCommand = new CommClass.procCommands();

            Mouse.OverrideCursor = Cursors.Wait;

            measurementTimer.Stop();
            // "*RST" is the IEEE 488.2 reset command.
            wrCommand.WriteData(0, "*RST\n");
            // Blocks for 4.5 seconds on the thread running the click handler, so the window does
            // not respond during the wait.
            Thread.Sleep(4500);

            for (int i = 1; i < 5; i++) UpdateMainFrame(i);
            toggleAllLoadState(false);

            Mouse.OverrideCursor = null;
        }


        // the REMOTE counterpart of LOCAL: shows the REM labels in bus mode
        public void SetRemoteDisplay()
        {
            // With no bus selected the labels stay as they are, matching the handlers below that
            // send nothing when iInterfaceBus is 0.
            if (globalVar.iInterfaceBus == 0) return;

            for (int i = 1; i < 5; i++)
            {
                if (globalVar.sModelStr[i] != "NULL")
                {
                    // Label names are built from the slot number, so a dual slot 3 gives lblREMd3A
                    // and lblREMd3B.
                    if (globalVar.iDisplayModule[i] == 1)
                    {
                        ((Label)this.FindName("lblREMs" + i)).Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ((Label)this.FindName("lblREMd" + i + "A")).Visibility = Visibility.Visible;
                        ((Label)this.FindName("lblREMd" + i + "B")).Visibility = Visibility.Visible;
                    }
                }
            }
        }

        // bank and state selection: the text boxes hold the selection, the radio buttons show the state
        private static int ReadBankState(TextBox box)
        {
            int iValue;
            // Empty, non-numeric and below-1 text all read as 1, so "abc" and "0" give 1 while "7"
            // gives 7. No upper limit is applied here; the state callers clamp to 10.
            return (int.TryParse(box.Text, out iValue) && iValue >= 1) ? iValue : 1;
        }

        private RadioButton[] StateRadios()
        {
            // The order of this array maps index k to state k+1, which ShowState and
            // rBtnState_Click both rely on.
            return new[] { rBtnState1, rBtnState2, rBtnState3, rBtnState4, rBtnState5, rBtnState6, rBtnState7, rBtnState8, rBtnState9, rBtnState10 };
        }

        private void ShowState(int iState)
        {
            txtState.Text = iState.ToString();
            RadioButton[] radios = StateRadios();
            // For a state from 1 to 10 exactly one radio ends up checked, so state 3 checks
            // rBtnState3. A value outside that range leaves all of them unchecked.
            for (int k = 0; k < radios.Length; k++) radios[k].IsChecked = (k + 1 == iState);
        }

        private void btnBankInc_Click(object sender, RoutedEventArgs e)
        {
            // The bank has no upper limit, and unreadable text counts as 1, so "abc" becomes 2.
            txtBank.Text = (ReadBankState(txtBank) + 1).ToString();
        }

        private void btnBankDec_Click(object sender, RoutedEventArgs e)
        {
            txtBank.Text = Math.Max(1, ReadBankState(txtBank) - 1).ToString();
        }

        private void btnStateInc_Click(object sender, RoutedEventArgs e)
        {
            // Clamped to the ten radio buttons, so state 10 stays at 10.
            ShowState(Math.Min(10, ReadBankState(txtState) + 1));
        }

        private void btnStateDec_Click(object sender, RoutedEventArgs e)
        {
            ShowState(Math.Max(1, ReadBankState(txtState) - 1));
        }

        private void rBtnState_Click(object sender, RoutedEventArgs e)
        {
            // If the sender is not in the array, IndexOf gives -1 and the state becomes 0. That
            // leaves no radio checked, and ReadBankState later reads the 0 as 1.
            ShowState(Array.IndexOf(StateRadios(), sender) + 1);
        }

        // stores the present settings into the selected state and bank, as the auto sequence does
        private void btnStoreBankState_Click(object sender, RoutedEventArgs e)
        {
            if (globalVar.iInterfaceBus == 0) return;
            wrCommand = new CommClass.procCommands();
            // The state comes first and the bank second, so state 2 in bank 5 sends "SB 2, 5\n",
            // followed by "SAVE\n".
            wrCommand.WriteData(0, "SB " + ReadBankState(txtState) + ", " + ReadBankState(txtBank) + "\n");
            wrCommand.WriteData(0, "SAVE\n");
        }

        private void LaunchAutoSeq_Click(object sender, RoutedEventArgs e)
        {
            var autoSeqWin = new AutoSequenceWin();
            autoSeqWin.ShowDialog();
        }

        // what the program is connected to, and the modules it drives
        private void btnSystem_Click(object sender, RoutedEventArgs e)
        {
            // Starts from the interface text and adds each slot whose model is neither "NULL" nor
            // "NONE". With a bus, it also adds the reply to the "*IDN?" identification query.
            string sInfo = txtInterface.Text;
            for (int i = 1; i < 5; i++)
                if (globalVar.sModelStr[i] != "NULL" && globalVar.sModelStr[i] != "NONE") sInfo += "\nModule " + i + ": " + globalVar.sModelStr[i];
            if (globalVar.iInterfaceBus > 0)
            {
                wrCommand = new CommClass.procCommands();
                sInfo += "\n" + wrCommand.QueryData(0, "*IDN?\n");
            }
            MessageBox.Show(sInfo, "System", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        // turns every channel's load on or off
        private void btnAllLOAD_Click(object sender, RoutedEventArgs e)
        {
            // The new state is the inverse of the global flag. toggleAllLoadState receives it even
            // when there is no bus, so the display still switches.
            bool bNext = !globalVar.loadIsOn;
            if (globalVar.iInterfaceBus > 0)
            {
                wrCommand = new CommClass.procCommands();
                for (int i = 1; i < 5; i++)
                {
                    if (globalVar.sModelStr[i] == "NULL" || globalVar.sModelStr[i] == "NONE") continue;
                    // the selected channel last, so that it stays selected
                    string[] sChans = (globalVar.iDisplayModule[i] == 1) ? new[] { i.ToString() } : (globalVar.iChannelSelected[i] == 1) ? new[] { i + "B", i + "A" } : new[] { i + "A", i + "B" };
                    foreach (string sChan in sChans)
                    {
                        wrCommand.WriteData(0, "CHAN " + sChan + "\n");
                        // Each load string is written right after its own CHAN command, two writes
                        // per channel.
                        wrCommand.WriteData(0, bNext ? sLoadOn : sLoadOff);
                    }
                }
            }
            toggleAllLoadState(bNext);
        }
    }
}
