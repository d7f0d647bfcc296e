/*
 * Sends one instrument channel's configuration from this window's controls to the instrument,
 * saves it to the registry, and closes the window. The clicked button's name is resolved to a
 * channel number and suffix, and that suffix locates the channel's controls by name. Commands go
 * to connection 0 in a fixed order: channel select, polarity, sense, load on/off, and MPPT time
 * and averaging on model series 4. Shared globalVar arrays decide the channel address and record
 * the measurement option and simulated polarity. The remaining handlers drag the window and exit
 * the application.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.IO.Ports;
using System.IO.IsolatedStorage;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Management;
using NationalInstruments.NI4882;


namespace WelsaLix
{
    /// <summary>
    /// Interaction logic for GenericWin.xaml
    /// </summary>
    public partial class GenericWin : Window
    {
        // LOAD BUTTON - SEND SETTINGS//////////////////////////////////
        public void UpdateConfigSettings_Click(object sender, RoutedEventArgs e)
        {
            // Create object instance
            wrCommand = new CommClass.procCommands();
            dmCmd = new DisplayClass.displayMethods();

            // Variable Delclaration
            string sSendData, sSubKey, sCommand, sChanID, sArg, sTempChanId, sPolar, sSense;
            int iChanID;
            

            // Derives both the numeric channel used for the globalVar arrays and the text suffix
            // used for command, control and registry names from the sender's name.
            dmCmd.QueryChannel(((Button)sender).Name, out iChanID, out sChanID);
            
            amCmd = new MainTab();

            // Send a command to select the channel sent by the command queue
            wrCommand.WriteData(0, "CHAN " + sChanID + "\n");

            // Read it back to validate
            sTempChanId = wrCommand.QueryData(0, "CHAN?\n");

            // Controls are named by prefix plus channel suffix; a suffix of 2, for example, gives
            // rSenseOn2, rPolarPos2 and xTxtLoadOn2.
            string sElementNameSense = "rSenseOn" + sChanID;
            string sElementNamePolarity = "rPolarPos" + sChanID;
            string sElementNameLoadOn = "xTxtLoadOn" + sChanID;
            string sElementNameLoadOff = "xTxtLoadOff" + sChanID;
            string sElementNameMPPT = "xTxtMPPT" + sChanID;
            string sElementNameAverage = "xTxtAverage" + sChanID;
            string sElementNameRbtnOneMeasOpt = "xRbtnOneMeasOpt" + sChanID;

            // The casts assume each named control exists with that type; FindName returns null for
            // an unknown name.
            RadioButton reSense = (RadioButton)this.FindName(sElementNameSense);
            RadioButton rePolar = (RadioButton)this.FindName(sElementNamePolarity);
            TextBox txtLoadOn = (TextBox)this.FindName(sElementNameLoadOn);
            TextBox txtLoadOff = (TextBox)this.FindName(sElementNameLoadOff);
            TextBox txtMPPT = (TextBox)this.FindName(sElementNameMPPT);
            TextBox txtAverage = (TextBox)this.FindName(sElementNameAverage);
            RadioButton rbtnOneMeasOpt = (RadioButton)this.FindName(sElementNameRbtnOneMeasOpt);
            string sTwoChanMeasOpt;
            double dValue;

            // All four fields are validated before any setting is written, so one bad entry sends
            // nothing further and keeps the window open. The CHAN command above has already gone
            // out by then. MPPT and averaging are checked on every model series, although they are
            // only sent on series 4.
            foreach (string sName in new[] { sElementNameLoadOn, sElementNameLoadOff, sElementNameMPPT, sElementNameAverage })
                if (!PopupNumber(sName, out dValue)) return;

            // Re-selects the channel from globalVar state. A display module value of 1 addresses
            // the whole channel. Any other value picks sub-channel A when iChannelSelected is 1
            // and B otherwise, and records the measurement option as 1 or 2. A channel number
            // outside 1 to 4 sends no select here, but the commands below are still sent.
            if (iChanID == 1)
            {
                if (globalVar.iDisplayModule[iChanID] == 1)
                {
                    wrCommand.WriteData(0, "CHAN 1\n");
                }
                else
                {
                    if (globalVar.iChannelSelected[iChanID] == 1)
                        wrCommand.WriteData(0, "CHAN 1A\n");
                    else
                        wrCommand.WriteData(0, "CHAN 1B\n");
                    if (rbtnOneMeasOpt.IsChecked == true)
                        globalVar.iMeasOptSelected[iChanID] = 1;
                    else
                        globalVar.iMeasOptSelected[iChanID] = 2;
                }
            }
            else if (iChanID == 2)
            {
                if (globalVar.iDisplayModule[iChanID] == 1)
                {
                    wrCommand.WriteData(0, "CHAN 2\n");
                }
                else
                {
                    if (globalVar.iChannelSelected[iChanID] == 1)
                        wrCommand.WriteData(0, "CHAN 2A\n");
                    else
                        wrCommand.WriteData(0, "CHAN 2B\n");
                    if (rbtnOneMeasOpt.IsChecked == true)
                        globalVar.iMeasOptSelected[iChanID] = 1;
                    else
                        globalVar.iMeasOptSelected[iChanID] = 2;
                }
            }
            else if (iChanID == 3)
            {
                if (globalVar.iDisplayModule[iChanID] == 1)
                {
                    wrCommand.WriteData(0, "CHAN 3\n");
                }
                else
                {
                    if (globalVar.iChannelSelected[iChanID] == 1)
                        wrCommand.WriteData(0, "CHAN 3A\n");
                    else
                        wrCommand.WriteData(0, "CHAN 3B\n");
                    if (rbtnOneMeasOpt.IsChecked == true)
                        globalVar.iMeasOptSelected[iChanID] = 1;
                    else
                        globalVar.iMeasOptSelected[iChanID] = 2;
                }
            }
            else if (iChanID == 4)
            {
                if (globalVar.iDisplayModule[iChanID] == 1)
                {
                    wrCommand.WriteData(0, "CHAN 4\n");
                }
                else
                {
                    if (globalVar.iChannelSelected[iChanID] == 1)
                        wrCommand.WriteData(0, "CHAN 4A\n");
                    else
                        wrCommand.WriteData(0, "CHAN 4B\n");
                    if (rbtnOneMeasOpt.IsChecked == true)
                        globalVar.iMeasOptSelected[iChanID] = 1;
                    else
                        globalVar.iMeasOptSelected[iChanID] = 2;
                }
            }

            // Recomputed for every channel, so the registry always gets TwoChanMeasOpt, even when
            // the channel is addressed as a whole.
            if (rbtnOneMeasOpt.IsChecked == true)
                sTwoChanMeasOpt = "1";
            else
                sTwoChanMeasOpt = "2";

            // An unchecked positive button is sent as NEG, and an unchecked sense button as OFF.
            // Neither has a third state.
            if (rePolar.IsChecked == true)
                sPolar = "POS";
            else
                sPolar = "NEG";

            sArg = "POLAR " + sPolar + "\n";
            wrCommand.WriteData(0, sArg);

            if (reSense.IsChecked == true)
                sSense = "ON";
            else
                sSense = "OFF";

            sArg = "SENS " + sSense + "\n";
            wrCommand.WriteData(0, sArg);
            
            // Send the load on command
            sSendData = txtLoadOn.Text;
            // Field text is sent as typed, so a comma decimal goes to the instrument unchanged.
            // Only the registry copy below has commas converted.
            sCommand = "LDON " + sSendData + "\n";
            wrCommand.WriteData(0, sCommand);

            // Send the load off command
            sSendData = txtLoadOff.Text;
            sCommand = "LDOF " + sSendData + "\n";
            wrCommand.WriteData(0, sCommand);

            // Only model series 4 receives MPPT time and averaging.
            if (globalVar.iModelSeries == 4)
            {
                // Send the MPPT time command
                sSendData = txtMPPT.Text;
                sCommand = "MPPTIME " + sSendData + "\n";
                wrCommand.WriteData(0, sCommand);

                // Send the average command
                sSendData = txtAverage.Text;
                sCommand = "AVER " + sSendData + "\n";
                wrCommand.WriteData(0, sCommand);
            }

            // Settings for each channel sit under their own subkey, such as ConfigModule2 for
            // suffix 2, and are written whatever the model series.
            sSubKey = "ConfigModule" + sChanID;
              
            // Save the values to the config module sub key (numbers with a decimal point, as the Query reads them)
            RegClass.registryCall.SaveSetting(sSubKey, "LoadOn", wrCommand.ConvertCommaToDecimal(txtLoadOn.Text));
            RegClass.registryCall.SaveSetting(sSubKey, "LoadOff", wrCommand.ConvertCommaToDecimal(txtLoadOff.Text));
            RegClass.registryCall.SaveSetting(sSubKey, "MPPT", wrCommand.ConvertCommaToDecimal(txtMPPT.Text));
            RegClass.registryCall.SaveSetting(sSubKey, "AVERAGE", wrCommand.ConvertCommaToDecimal(txtAverage.Text));
            RegClass.registryCall.SaveSetting(sSubKey, "POLAR", sPolar);
            RegClass.registryCall.SaveSetting(sSubKey, "SENSE", sSense);
            RegClass.registryCall.SaveSetting(sSubKey, "TwoChanMeasOpt", sTwoChanMeasOpt);


            // Stores the chosen polarity as a sign for simulation, in the same whole, A or B slot
            // that the select step chose. POS stores 1 and NEG stores -1.
            if (globalVar.iDisplayModule[iChanID] == 1)
                globalVar.dSimPolarity[iChanID] = (sPolar == "POS") ? 1 : -1;
            else
            {
                if(globalVar.iChannelSelected[iChanID] == 1)
                    globalVar.dSimPolarityA[iChanID] = (sPolar == "POS") ? 1 : -1;
                else
                    globalVar.dSimPolarityB[iChanID] = (sPolar == "POS") ? 1 : -1;
            }

            // Closes only this window, unlike the close button, which ends the whole process.
            Close();
        }


        #region Wnd_ManipEvents

        public void ConfigWinMove(object sender, MouseEventArgs e)
        {
            // Lets the borderless window be dragged from the element that raises this mouse event.
            DragMove();
        }
        /// <summary>
        /// Handles the keyboard input event for the close button (marks the ENTER key as handled)
        /// </summary>
        private void btn_closeWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking Return as handled during the preview stops the Enter key from reaching the
            // close button. Pressing Enter there therefore does not exit the application.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles the click input event for the close button (exits the application)
        /// </summary>
        private void btn_closeWindow_Click(object sender, RoutedEventArgs e)
        {
            // Ends the entire process with exit code 0 rather than just closing this window.
            Environment.Exit(0);
        }

        #endregion
    }
    
}
