/*
 * Shuts down the main tab and saves its state to the registry, and also sends channel selections
 * to the power modules and handles dragging the borderless window. Both close paths share one
 * sequence: stop the timers, send "LOCAL" on connection 0, close that connection, write settings
 * through registryCall.SaveSetting and show a new MainWindow. The sim-prefixed settings and
 * blinkSimLabel are handled only when globalVar.iInterfaceBus is 0, while LastSettings is written
 * only when it is above 0. Every save loop covers modules 1 to 4, so element 0 of each globalVar
 * array is never read here. wrCommand is replaced with a new procCommands before any closing
 * command is sent.
 */
using System.Xml.XPath;
using System.IO.Ports;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using RegClass;
using CommClass;

namespace WelsaLix
{
	public partial class MainTab
	{
        //Inclusion of function to check which channel (module) is selected in the radio buttons.
        //It is important to do this, before sending commands to the power modules. (COUP, CHAN)
        private void SetProperChan(string module)
		{
			// Only the strings "1" to "4" match, so any other module value sends nothing at all.
			// For each module, an iDisplayModule entry of 1 sends the whole-module form "CHAN n".
			// Any other value picks half A or B from that module's radio button. For example,
			// module "2" with iDisplayModule[2] = 0 and rBtnChanA2 unchecked writes "CHAN 2B\n" on
			// connection 0.
			if (module == "1")
			{
                // int.Parse runs only after the string has matched "1", so it cannot throw here,
                // and it indexes the same module number that is in the command.
                if (globalVar.iDisplayModule[int.Parse(module)] == 1)                                               //bi-channel
                {
                    wrCommand.WriteData(0, "CHAN 1" + '\n');
                }
				else
				{                                                                                                   //independent-channel
					// IsChecked is a nullable bool, so only an explicit true selects A, and both
					// false and null (indeterminate) send the B command.
					if(rBtnChanA1.IsChecked == true) wrCommand.WriteData(0, "CHAN 1A" + '\n');
					else wrCommand.WriteData(0, "CHAN 1B" + '\n');
				}
				
			}
			else if (module == "2")
			{
                if (globalVar.iDisplayModule[int.Parse(module)] == 1)                                               //bi-channel
                {
					wrCommand.WriteData(0, "CHAN 2" + '\n');
                }
                else
                {                                                                                                   //independent-channel
					if(rBtnChanA2.IsChecked == true) wrCommand.WriteData(0, "CHAN 2A" + '\n');
					else wrCommand.WriteData(0, "CHAN 2B" + '\n');
				}
				
			}
			else if (module == "3")
			{
                if (globalVar.iDisplayModule[int.Parse(module)] == 1)                                               //bi-channel
                {
					wrCommand.WriteData(0, "CHAN 3" + '\n');
                }
                else
                {                                                                                                   //independent-channel
					if(rBtnChanA3.IsChecked == true) wrCommand.WriteData(0, "CHAN 3A" + '\n');
					else wrCommand.WriteData(0, "CHAN 3B" + '\n');
				}
				
			}
			else if (module == "4")
			{
                if (globalVar.iDisplayModule[int.Parse(module)] == 1)                                               //bi-channel
                {
					wrCommand.WriteData(0, "CHAN 4" + '\n');
                }
                else
                {                                                                                                   //independent-channel
					if(rBtnChanA4.IsChecked == true) wrCommand.WriteData(0, "CHAN 4A" + '\n');
					else wrCommand.WriteData(0, "CHAN 4B" + '\n');
				}
				
			}		
		}
		
		//Window is movable
		private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// DragMove moves the window while the left button stays down. It needs that button to
			// be pressed, which is always the case inside this MouseLeftButtonDown handler.
			DragMove();
		}
		
		//Avoid closing the window with ENTER keypress
		private void btn_closeWindow_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// PreviewKeyDown tunnels down before the button processes the key, so marking Return
			// as handled here stops Enter from triggering the close button's Click. Other keys
			// pass through unchanged.
			if (e.Key == Key.Return)
			{
				//ignoring the keypress
				e.Handled = true;
			}
		}
		
		//Close App function, the application will close when pressing the "X" button
		private void btn_closeWindow_Click(object sender, RoutedEventArgs e)
		{
            // The field is replaced with a fresh instance, and the LOCAL write and the connection
            // close that follow both go through this new object.
            wrCommand = new procCommands();                               //instance of procCommands 
			//Stop sim timers
			if(globalVar.iInterfaceBus == 0)
			{
				// On bus 0, the label blink timer is stopped first, and then the three sim groups
				// are written under the subkeys SimPsSettings, SimFuncButtons and SimModSettings.
				blinkSimLabel.Stop();
				SaveSimPsSettings();
				SaveSimFuncButtons();
				SaveSimModSettings();
			}
            //Stop timers
			measurementTimer.Stop();
            // The four display blink timers are stopped so that none of them ticks against a
            // window that is about to close.
            blinkingDisplay1.Stop();
            blinkingDisplay2.Stop();
            blinkingDisplay3.Stop();
            blinkingDisplay4.Stop();
            //Close interface & save registry
			wrCommand.WriteData(0, "LOCAL" + '\n');
			// LOCAL has to be written before the connection is closed, because once
			// CloseConnection(0) runs, no further command can go out on connection 0.
			wrCommand.CloseConnection(0);
			// SaveInitialSetup also rewrites any "NULL" mode entries in globalVar to "0", so the
			// saved values and the in-memory values agree afterwards.
			SaveInitialSetup();
			SaveLastSettings();
            //Close tab window and return to setting screen
            this.Close();
			// A new MainWindow instance is created and shown only after this window has been
			// closed, which returns the user to the setup screen.
			MainWindow mainWindow = new MainWindow();
			mainWindow.Show();
		}
		
		//Function to close the App butting from MainWindow
		public void CloseTabWindow()
		{
            // Unlike the close button handler, this path does not call Close on this window and
            // does not stop the four display blink timers. It also closes the connection before
            // saving the sim settings.
            wrCommand = new procCommands();                                //instance of procCommands 
            //Stop timers
            measurementTimer.Stop();
			//Close interface & save registry
			wrCommand.WriteData(0, "LOCAL" + '\n');
			// The connection is closed before any registry writes, so a failure while saving
			// happens after the instrument has already been released.
			wrCommand.CloseConnection(0);
            //stop sim timers
            if (globalVar.iInterfaceBus == 0)
			{
				// The sim block here is the same as in the close button handler, and it runs only
				// when the interface bus is 0.
				blinkSimLabel.Stop();
				SaveSimPsSettings();
				SaveSimFuncButtons();
				SaveSimModSettings();
			}
			// SaveInitialSetup and SaveLastSettings run on every close, and SaveLastSettings
			// itself checks the bus value before writing anything.
			SaveInitialSetup();
			SaveLastSettings();
            //Close tab window and return to setting screen
            MainWindow mainWindow = new MainWindow();
			// A new MainWindow is shown even though this method never closes the current window.
			mainWindow.Show();
		}
		
		//Functions to save config from MainTab
		private void SaveSimModSettings()
		{
			// For each module 1 to 4, this writes six variants (Hr, HrA, HrB, Lr, LrA, LrB) for
			// each of the CC, CR, CV and CP setpoints, plus twelve LED values, all under the
			// subkey SimModSettings. Each key name is the globalVar field name followed by the
			// module number, so i = 3 stores sSimCRSetOhmsLrB[3] as "sSimCRSetOhmsLrB3".
			string subKey = "SimModSettings";
            //Saving modules settings in the registry
            for (int i = 1; i < 5; i++)
			{
                //mainTab simulation CC values
				string keyNameHr = "sSimCCSetCurrHr" + i.ToString();
				// Each value goes through ToString before it is written, so the registry holds
				// text whatever the element type is.
				registryCall.SaveSetting(subKey, keyNameHr, globalVar.sSimCCSetCurrHr[i].ToString());
				string keyNameHrA = "sSimCCSetCurrHrA" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameHrA, globalVar.sSimCCSetCurrHrA[i].ToString());
				string keyNameHrB = "sSimCCSetCurrHrB" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameHrB, globalVar.sSimCCSetCurrHrB[i].ToString());
				string keyNameLr = "sSimCCSetCurrLr" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameLr, globalVar.sSimCCSetCurrLr[i].ToString());
				string keyNameLrA = "sSimCCSetCurrLrA" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameLrA, globalVar.sSimCCSetCurrLrA[i].ToString());
				string keyNameLrB = "sSimCCSetCurrLrB" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameLrB, globalVar.sSimCCSetCurrLrB[i].ToString());
                //mainTab simulation CR values
				string keyNameCRHr = "sSimCRSetOhmsHr" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameCRHr, globalVar.sSimCRSetOhmsHr[i].ToString());
				string keyNameCRHrA = "sSimCRSetOhmsHrA" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameCRHrA, globalVar.sSimCRSetOhmsHrA[i].ToString());
				string keyNameCRHrB = "sSimCRSetOhmsHrB" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameCRHrB, globalVar.sSimCRSetOhmsHrB[i].ToString());
				string keyNameCRLr = "sSimCRSetOhmsLr" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameCRLr, globalVar.sSimCRSetOhmsLr[i].ToString());
				string keyNameCRLrA = "sSimCRSetOhmsLrA" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameCRLrA, globalVar.sSimCRSetOhmsLrA[i].ToString());
				string keyNameCRLrB = "sSimCRSetOhmsLrB" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameCRLrB, globalVar.sSimCRSetOhmsLrB[i].ToString());
				//mainTab simulation CV values
				string keyNameCVHr = "sSimCVSetVoltHr" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameCVHr, globalVar.sSimCVSetVoltHr[i].ToString());
				string keyNameCVHrA = "sSimCVSetVoltHrA" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameCVHrA, globalVar.sSimCVSetVoltHrA[i].ToString());
				string keyNameCVHrB = "sSimCVSetVoltHrB" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameCVHrB, globalVar.sSimCVSetVoltHrB[i].ToString());
				string keyNameCVLr = "sSimCVSetVoltLr" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameCVLr, globalVar.sSimCVSetVoltLr[i].ToString());
				string keyNameCVLrA = "sSimCVSetVoltLrA" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameCVLrA, globalVar.sSimCVSetVoltLrA[i].ToString());
				string keyNameCVLrB = "sSimCVSetVoltLrB" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameCVLrB, globalVar.sSimCVSetVoltLrB[i].ToString());
				//mainTab simulation CP values
				string keyNameCPHr = "sSimCPSetPowerHr" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameCPHr, globalVar.sSimCPSetPowerHr[i].ToString());
				string keyNameCPHrA = "sSimCPSetPowerHrA" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameCPHrA, globalVar.sSimCPSetPowerHrA[i].ToString());
				string keyNameCPHrB = "sSimCPSetPowerHrB" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameCPHrB, globalVar.sSimCPSetPowerHrB[i].ToString());
				string keyNameCPLr = "sSimCPSetPowerLr" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameCPLr, globalVar.sSimCPSetPowerLr[i].ToString());
				string keyNameCPLrA = "sSimCPSetPowerLrA" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameCPLrA, globalVar.sSimCPSetPowerLrA[i].ToString());
				string keyNameCPLrB = "sSimCPSetPowerLrB" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameCPLrB, globalVar.sSimCPSetPowerLrB[i].ToString());
                //mainTab simulation LED values
				string keyNameLEDno = "sSimLEDno" + i.ToString();
				// The LED group writes four values (no, vo, vd, rd) for the whole module and for
				// halves A and B, which is twelve keys per module.
				registryCall.SaveSetting(subKey, keyNameLEDno, globalVar.sSimLEDno[i].ToString());
				string keyNameLEDvo = "sSimLEDvo" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameLEDvo, globalVar.sSimLEDvo[i].ToString());
				string keyNameLEDvd = "sSimLEDvd" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameLEDvd, globalVar.sSimLEDvd[i].ToString());
				string keyNameLEDrd = "sSimLEDrd" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameLEDrd, globalVar.sSimLEDrd[i].ToString());
				string keyNameLEDnoA = "sSimLEDnoA" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameLEDnoA, globalVar.sSimLEDnoA[i].ToString());
				string keyNameLEDvoA = "sSimLEDvoA" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameLEDvoA, globalVar.sSimLEDvoA[i].ToString());
				string keyNameLEDvdA = "sSimLEDvdA" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameLEDvdA, globalVar.sSimLEDvdA[i].ToString());
				string keyNameLEDrdA = "sSimLEDrdA" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameLEDrdA, globalVar.sSimLEDrdA[i].ToString());
				string keyNameLEDnoB = "sSimLEDnoB" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameLEDnoB, globalVar.sSimLEDnoB[i].ToString());
				string keyNameLEDvoB = "sSimLEDvoB" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameLEDvoB, globalVar.sSimLEDvoB[i].ToString());
				string keyNameLEDvdB = "sSimLEDvdB" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameLEDvdB, globalVar.sSimLEDvdB[i].ToString());
				string keyNameLEDrdB = "sSimLEDrdB" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameLEDrdB, globalVar.sSimLEDrdB[i].ToString());
				//store polarities
				string strPs = globalVar.dSimPolarity[i] == 1.0 ? "POS" : "NEG" ;
				string nameStr = "ConfigModule" + i.ToString();
				registryCall.SaveSetting(nameStr, "POLAR", strPs );
                string strPsA = globalVar.dSimPolarityA[i] == 1.0 ? "POS" : "NEG" ;
				string nameStrA = "ConfigModule" + i.ToString() + "A";
				registryCall.SaveSetting(nameStrA, "POLAR", strPsA );
				string strPsB = globalVar.dSimPolarityB[i] == 1.0 ? "POS" : "NEG" ;
				string nameStrB = "ConfigModule" + i.ToString() + "B";
				registryCall.SaveSetting(nameStrB, "POLAR", strPsB );
			}
		}
		
		/// <summary>
		/// Writes fifteen values per module under the subkey SimFuncButtons, which is 60 keys in
		/// all. They cover the Ld, LVL, Ps, Rng and DYN flags for the whole module and for halves A
		/// and B, each named after its globalVar field plus the module number.
		/// </summary>
		private void SaveSimFuncButtons()
		{
			string subKey = "SimFuncButtons";
            //function buttons
			for (int i = 1; i < 5; i++)
			{
				string keyNameLd = "bLdIsButtonPressed" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameLd, globalVar.bLdIsButtonPressed[i].ToString());
				string keyNameLdA = "bLdIsButtonPressedA" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameLdA, globalVar.bLdIsButtonPressedA[i].ToString());
				string keyNameLdB = "bLdIsButtonPressedB" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameLdB, globalVar.bLdIsButtonPressedB[i].ToString());
				string keyNameLvl = "bLVLIsButtonPressed" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameLvl, globalVar.bLVLIsButtonPressed[i].ToString());
				string keyNameLvlA = "bLVLIsButtonPressedA" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameLvlA, globalVar.bLVLIsButtonPressedA[i].ToString());
				string keyNameLvlB = "bLVLIsButtonPressedB" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameLvlB, globalVar.bLVLIsButtonPressedB[i].ToString());
				string keyNamePs = "bPsIsButtonPressed" + i.ToString();
				registryCall.SaveSetting(subKey, keyNamePs, globalVar.bPsIsButtonPressed[i].ToString());
				string keyNamePsA = "bPsIsButtonPressedA" + i.ToString();
				registryCall.SaveSetting(subKey, keyNamePsA, globalVar.bPsIsButtonPressedA[i].ToString());
				string keyNamePsB = "bPsIsButtonPressedB" + i.ToString();
				registryCall.SaveSetting(subKey, keyNamePsB, globalVar.bPsIsButtonPressedB[i].ToString());
				string keyNameRng = "bRngIsButtonPressed" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameRng, globalVar.bRngIsButtonPressed[i].ToString());
				string keyNameRngA = "bRngIsButtonPressedA" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameRngA, globalVar.bRngIsButtonPressedA[i].ToString());
				string keyNameRngB = "bRngIsButtonPressedB" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameRngB, globalVar.bRngIsButtonPressedB[i].ToString());
				string keyNameDyn = "bDYNIsButtonPressed" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameDyn, globalVar.bDYNIsButtonPressed[i].ToString());
				string keyNameDynA = "bDYNIsButtonPressedA" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameDynA, globalVar.bDYNIsButtonPressedA[i].ToString());
				string keyNameDynB = "bDYNIsButtonPressedB" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameDynB, globalVar.bDYNIsButtonPressedB[i].ToString());
			}
		}
		
		/// <summary>
		/// Writes the voltage and current setpoints for the whole module and for halves A and B
		/// under SimPsSettings, six keys per module and 24 in all. The elements are passed as they
		/// are, with no ToString call.
		/// </summary>
		private void SaveSimPsSettings()
		{
			string subKey = "SimPsSettings";
            //PS variables
			for (int i = 1; i < 5; i++)
			{
				string keyNamePsVolt = "sSimSetPsVolt" + i.ToString();
				registryCall.SaveSetting(subKey, keyNamePsVolt, globalVar.sSimSetPsVolt[i]);
				string keyNamePsVoltA = "sSimSetPsVoltA" + i.ToString();
				registryCall.SaveSetting(subKey, keyNamePsVoltA, globalVar.sSimSetPsVoltA[i]);
				string keyNamePsVoltB = "sSimSetPsVoltB" + i.ToString();
				registryCall.SaveSetting(subKey, keyNamePsVoltB, globalVar.sSimSetPsVoltB[i]);
				string keyNamePsCurr = "sSimSetPsCurr" + i.ToString();
				registryCall.SaveSetting(subKey, keyNamePsCurr, globalVar.sSimSetPsCurr[i]);
				string keyNamePsCurrA = "sSimSetPsCurrA" + i.ToString();
				registryCall.SaveSetting(subKey, keyNamePsCurrA, globalVar.sSimSetPsCurrA[i]);
				string keyNamePsCurrB = "sSimSetPsCurrB" + i.ToString();
				registryCall.SaveSetting(subKey, keyNamePsCurrB, globalVar.sSimSetPsCurrB[i]);
			}
		}

        /// <summary>
        /// Runs on every close, whatever the bus value. It first writes the connection settings
        /// (interface, serial port, baud rate, GPIB device and addresses, model series and IP
        /// address), then the module, mode and chassis entries for modules 1 to 4.
        /// </summary>
        private void SaveInitialSetup()
		{
			//Save registry initial setup
			string subKey = "InitialSetup";
			registryCall.SaveSetting(subKey, "RegInterface", globalVar.iRegInterfaceBus.ToString());
			registryCall.SaveSetting(subKey, "RegSerialPort", globalVar.iRegPort.ToString());
			registryCall.SaveSetting(subKey, "RegBaudRate", globalVar.iRegBaudRate.ToString());
			registryCall.SaveSetting(subKey, "RegGpibDevice", globalVar.sGpibDevice);
			registryCall.SaveSetting(subKey, "RegGpibPaddress", globalVar.sGpibPaddress);
			registryCall.SaveSetting(subKey, "RegGpibSaddress", globalVar.sGpibSaddress);
			registryCall.SaveSetting(subKey, "RegModelSeries", globalVar.iModelSeries.ToString());
			registryCall.SaveSetting(subKey, "RegIpAddress", globalVar.sIPaddress);

            for (int i = 1; i < 5; i++)
			{
				string keyNameMod = "RegSimModule" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameMod, globalVar.iRegSimModule[i].ToString());
				string keyNameMode = "RegSimsMode" + i.ToString();
				// The "NULL" value is replaced with "0" in globalVar itself, not only in the saved
				// copy. For example, if sMode[1] is "NULL", RegSimsMode1 is saved as "0" and
				// sMode[1] stays "0" afterwards.
				if (globalVar.sMode[i] == "NULL") globalVar.sMode[i] = "0";
				registryCall.SaveSetting(subKey, keyNameMode, globalVar.sMode[i]);
				string keyNameModeA = "RegSimsModeA" + i.ToString();
                // Halves A and B get the same "NULL" to "0" replacement under their own key names,
                // RegSimsModeA and RegSimsModeB.
                if (globalVar.sModeA[i] == "NULL") globalVar.sModeA[i] = "0"; ;
				registryCall.SaveSetting(subKey, keyNameModeA, globalVar.sModeA[i]);
				string keyNameModeB = "RegSimsModeB" + i.ToString();
                if (globalVar.sModeB[i] == "NULL") globalVar.sModeB[i] = "0"; ;
				registryCall.SaveSetting(subKey, keyNameModeB, globalVar.sModeB[i]);
				string keyNameMoID = "RegChassisID" + i.ToString();
				registryCall.SaveSetting(subKey, keyNameMoID, globalVar.iRegChassisID[i].ToString());
			}
						
		}
		
		/// <summary>
		/// Writes only when iInterfaceBus is above 0, so a zero or negative bus leaves LastSettings
		/// untouched. It stores bPauseMeasurement for each module under the key "DualPsMeasOption"
		/// plus the module number.
		/// </summary>
		private void SaveLastSettings()
		{
			if (globalVar.iInterfaceBus > 0)
			{
				//Save config in the registry
				string subKey = "LastSettings";
				for (int i = 1; i < 5; i++)
				{
					string keyNamesAB = "DualPsMeasOption" + i.ToString();
					registryCall.SaveSetting(subKey, keyNamesAB, globalVar.bPauseMeasurement[i].ToString());
				}
			}
		}
		
	}
}
