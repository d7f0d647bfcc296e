/*
 * Runs the start-up and connection window for load modules, which are listed with their voltage,
 * current and power ratings. It fills the interface and model pickers and restores saved choices
 * read through RegClass. The connect button then either starts a simulation with up to four chosen
 * modules or opens a serial, GPIB or LAN link to hardware. Shared state goes into globalVar arrays
 * indexed 1 to 4 per module slot, with A and B copies for the two inputs of dual modules, so
 * InitializeArrayVar must run before any loader. Hardware use depends on a license file written by
 * a helper program, and the instrument is identified with *IDN? before each channel's model name
 * is read.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System;
using System.Management;
using System.Net;
using System.Reflection;
using System.Xml;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Ports;

namespace WelsaLix
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Command channel to the instrument. ConnectInterface_Click creates a new one on every
        /// click and uses channel 0 for all its OpenConnection, WriteData, QueryData and
        /// CloseConnection calls, so this is null until the first connect.
        /// </summary>
        private CommClass.procCommands wrCommand { get; set; }
        /// <summary>
        /// A new instance is created in each selectInterface_Click, where its QueryChannel gives
        /// the bus number for the clicked radio button.
        /// </summary>
        private DisplayClass.displayMethods dmCmd { get; set; }   
        /// <summary>
        /// ConnectInterface_Click and Register_Click each assign a new instance; no member of it is
        /// called in this window.
        /// </summary>
        private GeneralClass.generalMethods gmCmd { get; set; }

        /// <summary>
        /// Builds the window and prepares all start-up state in an order that matters.
        /// CheckGuiUpdate runs first and may end the process. InitializeArrayVar comes before the
        /// loaders because they index into the arrays it allocates. LoadSimSettings fills the model
        /// and chassis lists with default picks. SelectInterface runs last, so the saved indices
        /// read by LoadInitialSetup land on lists that already hold their items.
        /// </summary>
        public MainWindow()
        {
            // The XAML controls must exist before anything below sets their items, text or
            // visibility.
            InitializeComponent();
            // Can call Environment.Exit(1) when a newer release is found and the user agrees to
            // download it, so none of the remaining set-up runs in that case.
            CheckGuiUpdate();

            // Allocates the shared arrays; every loop in this file uses slots 1 to 4 and leaves
            // index 0 alone.
            InitializeArrayVar();

            // Fills the COM port and baud-rate lists before the saved serial indices are applied
            // in SelectInterface.
            LoadSerialSettings();
            // Fills the GPIB board and address lists that SelectInterface later selects into.
            LoadGPIBsettings();
            // Reads the bus, serial, GPIB, LAN and model series settings and the per-slot module
            // choices, and sets the IP text box. It must follow InitializeArrayVar because it
            // writes into iRegSimModule, sMode and iRegChassisID.
            LoadInitialSetup();
            // Adds the module and chassis entries and reads the dynamic timing values; the saved
            // list indices only make sense once these entries exist.
            LoadSimSettings();

            // Applies the saved bus: the matching settings group is shown, its radio button is
            // checked and the saved selections are restored.
            SelectInterface(globalVar.iRegInterfaceBus);
        }

        /// <summary>
        /// Loads the simulation setpoints for each slot and its A and B inputs from the
        /// "SimModSettings" key. These are the Hr and Lr values for current, resistance, voltage
        /// and power, and the four LED parameters. It also reads a polarity sign from each module's
        /// own config key. It runs only on the simulation path of ConnectInterface_Click, after the
        /// model strings are set.
        /// </summary>
        private void LoadSimModSettings()
        {
            string subKey = "SimModSettings";
            // i runs from 1 to 4 to match the 5-element arrays. Each value name ends in the slot
            // number, e.g. "sSimCCSetCurrHr3" for slot 3, and the A and B variants put the letter
            // before the number, e.g. "sSimCCSetCurrHrA3".
            for (int i = 1; i < 5; i++)
            {
                string skeyCcHr = "sSimCCSetCurrHr" + i.ToString();
                // Current setpoints use the default text "0.000", with three decimals.
                globalVar.sSimCCSetCurrHr[i] = RegClass.registryCall.GetSetting(subKey, skeyCcHr, "0.000");

                string skeyCcHrA = "sSimCCSetCurrHrA" + i.ToString();
                // The A and B inputs of each slot get their own value names, separate from the
                // main input.
                globalVar.sSimCCSetCurrHrA[i] = RegClass.registryCall.GetSetting(subKey, skeyCcHrA, "0.000");

                string skeyCcHrB = "sSimCCSetCurrHrB" + i.ToString();
                globalVar.sSimCCSetCurrHrB[i] = RegClass.registryCall.GetSetting(subKey, skeyCcHrB, "0.000");

                string skeyCcLr = "sSimCCSetCurrLr" + i.ToString();
                globalVar.sSimCCSetCurrLr[i] = RegClass.registryCall.GetSetting(subKey, skeyCcLr, "0.000");

                string skeyCcLrA = "sSimCCSetCurrLrA" + i.ToString();
                globalVar.sSimCCSetCurrLrA[i] = RegClass.registryCall.GetSetting(subKey, skeyCcLrA, "0.000");

                string skeyCcLrB = "sSimCCSetCurrLrB" + i.ToString();
                globalVar.sSimCCSetCurrLrB[i] = RegClass.registryCall.GetSetting(subKey, skeyCcLrB, "0.000");


                // Resistance setpoints, and the voltage and power setpoints below, share the
                // default text "0000.0".
                string skeyCrHr = "sSimCRSetOhmsHr" + i.ToString();
                globalVar.sSimCRSetOhmsHr[i] = RegClass.registryCall.GetSetting(subKey, skeyCrHr, "0000.0");

                string skeyCrHrA = "sSimCRSetOhmsHrA" + i.ToString();
                globalVar.sSimCRSetOhmsHrA[i] = RegClass.registryCall.GetSetting(subKey, skeyCrHrA, "0000.0");

                string skeyCrHrB = "sSimCRSetOhmsHrB" + i.ToString();
                globalVar.sSimCRSetOhmsHrB[i] = RegClass.registryCall.GetSetting(subKey, skeyCrHrB, "0000.0");

                string skeyCrLr = "sSimCRSetOhmsLr" + i.ToString();
                globalVar.sSimCRSetOhmsLr[i] = RegClass.registryCall.GetSetting(subKey, skeyCrLr, "0000.0");

                string skeyCrLrA = "sSimCRSetOhmsLrA" + i.ToString();
                globalVar.sSimCRSetOhmsLrA[i] = RegClass.registryCall.GetSetting(subKey, skeyCrLrA, "0000.0");

                string skeyCrLrB = "sSimCRSetOhmsLrB" + i.ToString();
                globalVar.sSimCRSetOhmsLrB[i] = RegClass.registryCall.GetSetting(subKey, skeyCrLrB, "0000.0");


                // Voltage setpoints follow the same six-way pattern: Hr and Lr, each for the main
                // input and for inputs A and B.
                string skeyCvHr = "sSimCVSetVoltHr" + i.ToString();
                globalVar.sSimCVSetVoltHr[i] = RegClass.registryCall.GetSetting(subKey, skeyCvHr, "0000.0");

                string skeyCvHrA = "sSimCVSetVoltHrA" + i.ToString();
                globalVar.sSimCVSetVoltHrA[i] = RegClass.registryCall.GetSetting(subKey, skeyCvHrA, "0000.0");

                string skeyCvHrB = "sSimCVSetVoltHrB" + i.ToString();
                globalVar.sSimCVSetVoltHrB[i] = RegClass.registryCall.GetSetting(subKey, skeyCvHrB, "0000.0");

                string skeyCvLr = "sSimCVSetVoltLr" + i.ToString();
                globalVar.sSimCVSetVoltLr[i] = RegClass.registryCall.GetSetting(subKey, skeyCvLr, "0000.0");

                string skeyCvLrA = "sSimCVSetVoltLrA" + i.ToString();
                globalVar.sSimCVSetVoltLrA[i] = RegClass.registryCall.GetSetting(subKey, skeyCvLrA, "0000.0");

                string skeyCvLrB = "sSimCVSetVoltLrB" + i.ToString();
                globalVar.sSimCVSetVoltLrB[i] = RegClass.registryCall.GetSetting(subKey, skeyCvLrB, "0000.0");


                // Power setpoints, again six per slot.
                string skeyCpHr = "sSimCPSetPowerHr" + i.ToString();
                globalVar.sSimCPSetPowerHr[i] = RegClass.registryCall.GetSetting(subKey, skeyCpHr, "0000.0");

                string skeyCpHrA = "sSimCPSetPowerHrA" + i.ToString();
                globalVar.sSimCPSetPowerHrA[i] = RegClass.registryCall.GetSetting(subKey, skeyCpHrA, "0000.0");

                string skeyCpHrB = "sSimCPSetPowerHrB" + i.ToString();
                globalVar.sSimCPSetPowerHrB[i] = RegClass.registryCall.GetSetting(subKey, skeyCpHrB, "0000.0");

                string skeyCpLr = "sSimCPSetPowerLr" + i.ToString();
                globalVar.sSimCPSetPowerLr[i] = RegClass.registryCall.GetSetting(subKey, skeyCpLr, "0000.0");

                string skeyCpLrA = "sSimCPSetPowerLrA" + i.ToString();
                globalVar.sSimCPSetPowerLrA[i] = RegClass.registryCall.GetSetting(subKey, skeyCpLrA, "0000.0");

                string skeyCpLrB = "sSimCPSetPowerLrB" + i.ToString();
                globalVar.sSimCPSetPowerLrB[i] = RegClass.registryCall.GetSetting(subKey, skeyCpLrB, "0000.0");


                // LED parameters for the main input: no, vo, vd and rd default to "1", "3.5",
                // "2.8" and "1.0" when passed to GetSetting.
                string skeyNo = "sSimLEDno" + i.ToString();
                globalVar.sSimLEDno[i] = RegClass.registryCall.GetSetting(subKey, skeyNo, "1");

                string skeyVo = "sSimLEDvo" + i.ToString();
                globalVar.sSimLEDvo[i] = RegClass.registryCall.GetSetting(subKey, skeyVo, "3.5");

                string skeyVd = "sSimLEDvd" + i.ToString();
                globalVar.sSimLEDvd[i] = RegClass.registryCall.GetSetting(subKey, skeyVd, "2.8");

                string skeyRd = "sSimLEDrd" + i.ToString();
                globalVar.sSimLEDrd[i] = RegClass.registryCall.GetSetting(subKey, skeyRd, "1.0");


                // The A input's LED parameters use the same defaults under names with "A" before
                // the slot number.
                string skeyNoA = "sSimLEDnoA" + i.ToString();
                globalVar.sSimLEDnoA[i] = RegClass.registryCall.GetSetting(subKey, skeyNoA, "1");

                string skeyVoA = "sSimLEDvoA" + i.ToString();
                globalVar.sSimLEDvoA[i] = RegClass.registryCall.GetSetting(subKey, skeyVoA, "3.5");

                string skeyVdA = "sSimLEDvdA" + i.ToString();
                globalVar.sSimLEDvdA[i] = RegClass.registryCall.GetSetting(subKey, skeyVdA, "2.8");

                string skeyRdA = "sSimLEDrdA" + i.ToString();
                globalVar.sSimLEDrdA[i] = RegClass.registryCall.GetSetting(subKey, skeyRdA, "1.0");


                // The B input's LED parameters, likewise.
                string skeyNoB = "sSimLEDnoB" + i.ToString();
                globalVar.sSimLEDnoB[i] = RegClass.registryCall.GetSetting(subKey, skeyNoB, "1");

                string skeyVoB = "sSimLEDvoB" + i.ToString();
                globalVar.sSimLEDvoB[i] = RegClass.registryCall.GetSetting(subKey, skeyVoB, "3.5");

                string skeyVdB = "sSimLEDvdB" + i.ToString();
                globalVar.sSimLEDvdB[i] = RegClass.registryCall.GetSetting(subKey, skeyVdB, "2.8");

                string skeyRdB = "sSimLEDrdB" + i.ToString();
                globalVar.sSimLEDrdB[i] = RegClass.registryCall.GetSetting(subKey, skeyRdB, "1.0");

                // Polarity is read from a separate key per module, "ConfigModule" plus the slot
                // number, under the value name "POLAR"; e.g. slot 2 reads "ConfigModule2".
                string cfgKey = "ConfigModule" + i.ToString();
                string cfgPolarity = RegClass.registryCall.GetSetting(cfgKey, "POLAR", "POS");   
                // Only the exact text "POS" gives +1. Any other stored value, including lowercase
                // "pos", gives -1.
                globalVar.dSimPolarity[i] = cfgPolarity == "POS" ? 1 : -1;

                // The A and B inputs have their own keys with the letter appended, e.g.
                // "ConfigModule2A" and "ConfigModule2B".
                string cfgKeyA = "ConfigModule" + i.ToString() + "A";
                string cfgPolarityA = RegClass.registryCall.GetSetting(cfgKeyA, "POLAR", "POS");
                globalVar.dSimPolarityA[i] = cfgPolarityA == "POS" ? 1 : -1;

                string cfgKeyB = "ConfigModule" + i.ToString() + "B";
                string cfgPolarityB = RegClass.registryCall.GetSetting(cfgKeyB, "POLAR", "POS");
                globalVar.dSimPolarityB[i] = cfgPolarityB == "POS" ? 1 : -1;

                // If one of the twelve LED fields holds the literal text "null", it is replaced by
                // "1". So vo, vd and rd also fall back to 1 in that case, not to their 3.5, 2.8
                // and 1.0 defaults. Any other text is kept as read.
                globalVar.sSimLEDno[i] = globalVar.sSimLEDno[i].ToString() == "null" ? "1" : globalVar.sSimLEDno[i].ToString();
                globalVar.sSimLEDvo[i] = globalVar.sSimLEDvo[i].ToString() == "null" ? "1" : globalVar.sSimLEDvo[i].ToString();
                globalVar.sSimLEDvd[i] = globalVar.sSimLEDvd[i].ToString() == "null" ? "1" : globalVar.sSimLEDvd[i].ToString();
                globalVar.sSimLEDrd[i] = globalVar.sSimLEDrd[i].ToString() == "null" ? "1" : globalVar.sSimLEDrd[i].ToString();

                globalVar.sSimLEDnoA[i] = globalVar.sSimLEDnoA[i].ToString() == "null" ? "1" : globalVar.sSimLEDnoA[i].ToString();
                globalVar.sSimLEDvoA[i] = globalVar.sSimLEDvoA[i].ToString() == "null" ? "1" : globalVar.sSimLEDvoA[i].ToString();
                globalVar.sSimLEDvdA[i] = globalVar.sSimLEDvdA[i].ToString() == "null" ? "1" : globalVar.sSimLEDvdA[i].ToString();
                globalVar.sSimLEDrdA[i] = globalVar.sSimLEDrdA[i].ToString() == "null" ? "1" : globalVar.sSimLEDrdA[i].ToString();

                globalVar.sSimLEDnoB[i] = globalVar.sSimLEDnoB[i].ToString() == "null" ? "1" : globalVar.sSimLEDnoB[i].ToString();
                globalVar.sSimLEDvoB[i] = globalVar.sSimLEDvoB[i].ToString() == "null" ? "1" : globalVar.sSimLEDvoB[i].ToString();
                globalVar.sSimLEDvdB[i] = globalVar.sSimLEDvdB[i].ToString() == "null" ? "1" : globalVar.sSimLEDvdB[i].ToString();
                globalVar.sSimLEDrdB[i] = globalVar.sSimLEDrdB[i].ToString() == "null" ? "1" : globalVar.sSimLEDrdB[i].ToString();
            }
        }

        /// <summary>
        /// Restores whether the Ld, LVL, Ps, Rng and DYN buttons were pressed, for every slot and
        /// its A and B inputs, from the "SimFuncButtons" key. Only the simulation path of
        /// ConnectInterface_Click calls it.
        /// </summary>
        private void LoadSimFuncButtons()
        {
            string subKey = "SimFuncButtons";
            for (int i = 1; i < 5; i++)
            {
                string skeyLd = "bLdIsButtonPressed" + i.ToString();
                // Boolean.Parse accepts "True" or "False" in any letter case, with surrounding
                // white space allowed. Any other stored text throws FormatException, which this
                // method does not catch.
                globalVar.bLdIsButtonPressed[i] = Boolean.Parse(RegClass.registryCall.GetSetting(subKey, skeyLd, "false"));
                string skeyLdA = "bLdIsButtonPressedA" + i.ToString();
                globalVar.bLdIsButtonPressedA[i] = Boolean.Parse(RegClass.registryCall.GetSetting(subKey, skeyLdA, "false"));
                string skeyLdB = "bLdIsButtonPressedB" + i.ToString();
                globalVar.bLdIsButtonPressedB[i] = Boolean.Parse(RegClass.registryCall.GetSetting(subKey, skeyLdB, "false"));

                string skeyLvl = "bLVLIsButtonPressed" + i.ToString();
                // The LVL state uses the same naming scheme: base name, optional A or B, then the
                // slot number.
                globalVar.bLVLIsButtonPressed[i] = Boolean.Parse(RegClass.registryCall.GetSetting(subKey, skeyLvl, "false"));
                string skeyLvlA = "bLVLIsButtonPressedA" + i.ToString();
                globalVar.bLVLIsButtonPressedA[i] = Boolean.Parse(RegClass.registryCall.GetSetting(subKey, skeyLvlA, "false"));
                string skeyLvlB = "bLVLIsButtonPressedB" + i.ToString();
                globalVar.bLVLIsButtonPressedB[i] = Boolean.Parse(RegClass.registryCall.GetSetting(subKey, skeyLvlB, "false"));

                string skeyPs = "bPsIsButtonPressed" + i.ToString();
                // Ps button states, three per slot.
                globalVar.bPsIsButtonPressed[i] = Boolean.Parse(RegClass.registryCall.GetSetting(subKey, skeyPs, "false"));
                string skeyPsA = "bPsIsButtonPressedA" + i.ToString();
                globalVar.bPsIsButtonPressedA[i] = Boolean.Parse(RegClass.registryCall.GetSetting(subKey, skeyPsA, "false"));
                string skeyPsB = "bPsIsButtonPressedB" + i.ToString();
                globalVar.bPsIsButtonPressedB[i] = Boolean.Parse(RegClass.registryCall.GetSetting(subKey, skeyPsB, "false"));

                string skeyRng = "bRngIsButtonPressed" + i.ToString();
                // Rng button states, three per slot.
                globalVar.bRngIsButtonPressed[i] = Boolean.Parse(RegClass.registryCall.GetSetting(subKey, skeyRng, "false"));
                string skeyRngA = "bRngIsButtonPressedA" + i.ToString();
                globalVar.bRngIsButtonPressedA[i] = Boolean.Parse(RegClass.registryCall.GetSetting(subKey, skeyRngA, "false"));
                string skeyRngB = "bRngIsButtonPressedB" + i.ToString();
                globalVar.bRngIsButtonPressedB[i] = Boolean.Parse(RegClass.registryCall.GetSetting(subKey, skeyRngB, "false"));

                string skeyDyn = "bDYNIsButtonPressed" + i.ToString();
                // DYN button states, three per slot.
                globalVar.bDYNIsButtonPressed[i] = Boolean.Parse(RegClass.registryCall.GetSetting(subKey, skeyDyn, "false"));
                string skeyDynA = "bDYNIsButtonPressedA" + i.ToString();
                globalVar.bDYNIsButtonPressedA[i] = Boolean.Parse(RegClass.registryCall.GetSetting(subKey, skeyDynA, "false"));
                string skeyDynB = "bDYNIsButtonPressedB" + i.ToString();
                globalVar.bDYNIsButtonPressedB[i] = Boolean.Parse(RegClass.registryCall.GetSetting(subKey, skeyDynB, "false"));
            }
        }

        /// <summary>
        /// Restores the simulated supply voltage and current setpoints, as strings defaulting to
        /// "0", for each slot and its A and B inputs from the "SimPsSettings" key.
        /// </summary>
        private void LoadSimPsSetting()
        {
            string subKey = "SimPsSettings";
            for (int i = 1; i < 5; i++)
            {
                string skeyVolt = "sSimSetPsVolt" + i.ToString();
                // Kept as text; nothing here converts it to a number.
                globalVar.sSimSetPsVolt[i] = RegClass.registryCall.GetSetting(subKey, skeyVolt, "0");

                string skeyVoltA = "sSimSetPsVoltA" + i.ToString();
                globalVar.sSimSetPsVoltA[i] = RegClass.registryCall.GetSetting(subKey, skeyVoltA, "0");

                string skeyVoltB = "sSimSetPsVoltB" + i.ToString();
                globalVar.sSimSetPsVoltB[i] = RegClass.registryCall.GetSetting(subKey, skeyVoltB, "0");

                string skeyCurr = "sSimSetPsCurr" + i.ToString();
                globalVar.sSimSetPsCurr[i] = RegClass.registryCall.GetSetting(subKey, skeyCurr, "0");

                string skeyCurrA = "sSimSetPsCurrA" + i.ToString();
                globalVar.sSimSetPsCurrA[i] = RegClass.registryCall.GetSetting(subKey, skeyCurrA, "0");

                string skeyCurrB = "sSimSetPsCurrB" + i.ToString();
                globalVar.sSimSetPsCurrB[i] = RegClass.registryCall.GetSetting(subKey, skeyCurrB, "0");
            }
        }

        /// <summary>
        /// Reads the settings saved under "InitialSetup": the interface bus, serial port and
        /// baud-rate list indices, GPIB board and addresses, model series (default 4) and LAN
        /// address. For each slot it also reads the module list index, the mode strings and the
        /// chassis index. SelectInterface uses these values to restore the form.
        /// </summary>
        private void LoadInitialSetup()
        {
            string subKey = "InitialSetup";
            // int.Parse throws FormatException on text that is not a number. These reads are
            // unguarded and run from the constructor.
            globalVar.iRegInterfaceBus = int.Parse(RegClass.registryCall.GetSetting(subKey, "RegInterface", "0"));
            // The port and baud rate are stored as list positions, not as a port name or a rate,
            // so they only match the lists that LoadSerialSettings builds.
            globalVar.iRegPort = int.Parse(RegClass.registryCall.GetSetting(subKey, "RegSerialPort", "0"));
            globalVar.iRegBaudRate = int.Parse(RegClass.registryCall.GetSetting(subKey, "RegBaudRate", "0"));
            globalVar.sGpibDevice = RegClass.registryCall.GetSetting(subKey, "RegGpibDevice", "0");
            // The GPIB values stay strings. SelectInterface parses them into list positions, e.g.
            // primary address "1" becomes index 0.
            globalVar.sGpibPaddress = RegClass.registryCall.GetSetting(subKey, "RegGpibPaddress", "1");
            globalVar.sGpibSaddress = RegClass.registryCall.GetSetting(subKey, "RegGpibSaddress", "0");
            // Anything other than 4 is later treated as series 5 by SelectInterface.
            globalVar.iModelSeries = int.Parse(RegClass.registryCall.GetSetting(subKey, "RegModelSeries", "4"));
            globalVar.sIPaddress = RegClass.registryCall.GetSetting(subKey, "RegIpAddress", "192.168.16.168");
            // The saved address is shown in the box right away. On a LAN connect the box's text is
            // read back, not this variable.
            txtIPaddress.Text = globalVar.sIPaddress;

            // The per-slot values below cover slots 1 to 4.
            for (int i = 1; i < 5; i++)
            {
                string skey = "RegSimModule" + i.ToString();
                // This is a SelectedIndex of the slot's module list, so it points to a position in
                // the entries that LoadSimSettings adds.
                globalVar.iRegSimModule[i] = int.Parse(RegClass.registryCall.GetSetting(subKey, skey, "0"));

                string skeyM = "RegSimsMode" + i.ToString();
                // These mode strings overwrite the "2" and "0" start values that
                // InitializeArrayVar writes; "0" is used when nothing is stored.
                globalVar.sMode[i] = RegClass.registryCall.GetSetting(subKey, skeyM, "0");

                string skeyMA = "RegSimsModeA" + i.ToString();
                globalVar.sModeA[i] = RegClass.registryCall.GetSetting(subKey, skeyMA, "0");

                string skeyMB = "RegSimsModeB" + i.ToString();
                globalVar.sModeB[i] = RegClass.registryCall.GetSetting(subKey, skeyMB, "0");

                string skeyC = "RegChassisID" + i.ToString();
                // A default chassis index of 1 selects the first real series 5 entry, because
                // index 0 is the NONE row.
                globalVar.iRegChassisID[i] = int.Parse(RegClass.registryCall.GetSetting(subKey, skeyC, "1"));
            }
        }

        /// <summary>
        /// For hardware buses only (iInterfaceBus above 0), restores each slot's bPauseMeasurement
        /// flag from "DualPsMeasOption" plus the slot number, defaulting to true.
        /// ConnectInterface_Click calls it right after the REMOTE write, before that write's status
        /// is checked.
        /// </summary>
        private void LoadLastSettings()
        {
            if (globalVar.iInterfaceBus > 0)
            {
                string subKey = "LastSettings";
                for (int i = 1; i < 5; i++)
                {
                    string skeyLd = "DualPsMeasOption" + i.ToString();
                    // Boolean.Parse throws FormatException on stored text other than true or
                    // false.
                    globalVar.bPauseMeasurement[i] = Boolean.Parse(RegClass.registryCall.GetSetting(subKey, skeyLd, "true"));
                }
            }
        }

        /// <summary>
        /// Marks Return as handled in the preview phase, so the key never reaches the close button
        /// and pressing Enter while the button has focus cannot end the process.
        /// </summary>
        private void btn_closeWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return )
                e.Handled = true;
        }

        /// <summary>
        /// Environment.Exit ends the whole process at once with code 0, not only this window, so
        /// any other open windows close with it.
        /// </summary>
        private void btn_closeWindow_Click(object sender, RoutedEventArgs e)
        {
            Environment.Exit(0);
        }

        /// <summary>
        /// Lets the window be dragged by pressing anywhere that does not handle the press itself.
        /// DragMove needs the left button to be down, and this event only fires on a left-button
        /// press.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Allocates every shared per-slot array and sets start values. Most arrays have 5
        /// elements, so slots 1 to 4 can index them directly; sModelStr has 10 and the sequence
        /// grid arrays have 17. Calling this again replaces all arrays and drops anything loaded
        /// earlier, so it must come before the Load methods.
        /// </summary>
        private void InitializeArrayVar()
        {
            // Per-slot model text. ConnectInterface_Click writes "NONE" for an empty simulated
            // slot and "NULL" for a hardware slot beyond the mainframe's count or one reported
            // empty.
            globalVar.sModelStr = new string[10];
            globalVar.sMode = new string[5];
            globalVar.sModeA = new string[5];
            globalVar.sModeB = new string[5];

            // The resolution, limit and NG-limit arrays are only allocated here, so their elements
            // start at 0.
            globalVar.dCCresolution = new double[5];
            globalVar.dCCresolutionA = new double[5];
            globalVar.dCCresolutionB = new double[5];
            globalVar.dCRresolution = new double[5];
            globalVar.dCRresolutionA = new double[5];
            globalVar.dCRresolutionB = new double[5];
            globalVar.dCVresolution = new double[5];
            globalVar.dCVresolutionA = new double[5];
            globalVar.dCVresolutionB = new double[5];
            globalVar.dCPresolution = new double[5];
            globalVar.dCPresolutionA = new double[5];
            globalVar.dCPresolutionB = new double[5];

            globalVar.dVoltMaxLimit = new double[5];
            globalVar.dCurrMaxLimit = new double[5];
            globalVar.dPowerMaxLimit = new double[5];
            globalVar.dVoltMaxLimitA = new double[5];
            globalVar.dCurrMaxLimitA = new double[5];
            globalVar.dPowerMaxLimitA = new double[5];
            globalVar.dVoltMaxLimitB = new double[5];
            globalVar.dCurrMaxLimitB = new double[5];
            globalVar.dPowerMaxLimitB = new double[5];

            globalVar.dNGLimitVoltHigh = new double[5];
            globalVar.dNGLimitVoltHighA = new double[5];
            globalVar.dNGLimitVoltHighB = new double[5];
            globalVar.dNGLimitVoltLow = new double[5];
            globalVar.dNGLimitVoltLowA = new double[5];
            globalVar.dNGLimitVoltLowB = new double[5];

            globalVar.dNGLimitCurrHigh = new double[5];
            globalVar.dNGLimitCurrHighA = new double[5];
            globalVar.dNGLimitCurrHighB = new double[5];
            globalVar.dNGLimitCurrLow = new double[5];
            globalVar.dNGLimitCurrLowA = new double[5];
            globalVar.dNGLimitCurrLowB = new double[5];

            globalVar.dNGLimitPowerHigh = new double[5];
            globalVar.dNGLimitPowerHighA = new double[5];
            globalVar.dNGLimitPowerHighB = new double[5];
            globalVar.dNGLimitPowerLow = new double[5];
            globalVar.dNGLimitPowerLowA = new double[5];
            globalVar.dNGLimitPowerLowB = new double[5];
            // NG limit states start at 0, the default for int arrays.
            globalVar.iNGLimitState = new int[5];
            globalVar.iNGLimitStateA = new int[5];
            globalVar.iNGLimitStateB = new int[5];

            // The measurement strings get formatted zero text at the end of this method.
            globalVar.sMeasVolt = new string[5];
            globalVar.sMeasCurr = new string[5];
            globalVar.sMeasPower = new string[5];
            globalVar.sMeasVoltA = new string[5];
            globalVar.sMeasCurrA = new string[5];
            globalVar.sMeasPowerA = new string[5];
            globalVar.sMeasVoltB = new string[5];
            globalVar.sMeasCurrB = new string[5];
            globalVar.sMeasPowerB = new string[5];

            // The simulated measurement strings are not given start text here, so they stay null
            // until other code writes them.
            globalVar.sSimMeasVolt = new string[5];
            globalVar.sSimMeasCurr = new string[5];
            globalVar.sSimMeasPower = new string[5];
            globalVar.sSimMeasVoltA = new string[5];
            globalVar.sSimMeasCurrA = new string[5];
            globalVar.sSimMeasPowerA = new string[5];
            globalVar.sSimMeasVoltB = new string[5];
            globalVar.sSimMeasCurrB = new string[5];
            globalVar.sSimMeasPowerB = new string[5];

            // Filled with +1 or -1 by LoadSimModSettings.
            globalVar.dSimPolarity = new double[5];
            globalVar.dSimPolarityA = new double[5];
            globalVar.dSimPolarityB = new double[5];

            // Filled by LoadSimPsSetting on the simulation path.
            globalVar.sSimSetPsVolt = new string[5];
            globalVar.sSimSetPsCurr = new string[5];
            globalVar.sSimSetPsVoltA = new string[5];
            globalVar.sSimSetPsCurrA = new string[5];
            globalVar.sSimSetPsVoltB = new string[5];
            globalVar.sSimSetPsCurrB = new string[5];

            // Filled by LoadSimModSettings on the simulation path.
            globalVar.sSimCCSetCurrHr = new string[5];
            globalVar.sSimCCSetCurrHrA = new string[5];
            globalVar.sSimCCSetCurrHrB = new string[5];
            globalVar.sSimCRSetOhmsHr = new string[5];
            globalVar.sSimCRSetOhmsHrA = new string[5];
            globalVar.sSimCRSetOhmsHrB = new string[5];
            globalVar.sSimCVSetVoltHr = new string[5];
            globalVar.sSimCVSetVoltHrA = new string[5];
            globalVar.sSimCVSetVoltHrB = new string[5];
            globalVar.sSimCPSetPowerHr = new string[5];
            globalVar.sSimCPSetPowerHrA = new string[5];
            globalVar.sSimCPSetPowerHrB = new string[5];

            globalVar.sSimCCSetCurrLr = new string[5];
            globalVar.sSimCCSetCurrLrA = new string[5];
            globalVar.sSimCCSetCurrLrB = new string[5];
            globalVar.sSimCRSetOhmsLr = new string[5];
            globalVar.sSimCRSetOhmsLrA = new string[5];
            globalVar.sSimCRSetOhmsLrB = new string[5];
 
            globalVar.sSimCVSetVoltLr = new string[5];
            globalVar.sSimCVSetVoltLrA = new string[5];
            globalVar.sSimCVSetVoltLrB = new string[5];
            globalVar.sSimCPSetPowerLr = new string[5];
            globalVar.sSimCPSetPowerLrA = new string[5];
            globalVar.sSimCPSetPowerLrB = new string[5];

            globalVar.sSimLEDno = new string[5];
            globalVar.sSimLEDvo = new string[5];
            globalVar.sSimLEDvd = new string[5];
            globalVar.sSimLEDrd = new string[5];
            globalVar.sSimLEDnoA = new string[5];
            globalVar.sSimLEDvoA = new string[5];
            globalVar.sSimLEDvdA = new string[5];
            globalVar.sSimLEDrdA = new string[5];
            globalVar.sSimLEDnoB = new string[5];
            globalVar.sSimLEDvoB = new string[5];
            globalVar.sSimLEDvdB = new string[5];
            globalVar.sSimLEDrdB = new string[5];

            // Blink flags for the main input and inputs A and B; ConnectInterface_Click clears all
            // three on every connect.
            globalVar.bBlinkingSet = new bool[5];
            globalVar.bBlinkingSetA = new bool[5];
            globalVar.bBlinkingSetB = new bool[5];

            // Chassis and module list indices, filled by LoadInitialSetup and written back from
            // the selections in ConnectInterface_Click.
            globalVar.iRegChassisID = new int[5];
            globalVar.iRegSimModule = new int[5];
            globalVar.iChannelSelected = new int[5];
            globalVar.iMeasOptSelected = new int[5];
            globalVar.iDisplayModule = new int[5];
            globalVar.bToggleBlinking = new bool[5];
            globalVar.bStartDualMeasIsPressed = new bool[5];
            globalVar.bPsValueIsBeingSet = new bool[5];

            // Button-state flags; LoadSimFuncButtons fills the Ld, LVL, Ps, Rng and DYN ones for
            // the simulation.
            globalVar.bLimitIsButtonPressed = new bool[5];
            globalVar.bDYNIsButtonPressed = new bool[5];
            globalVar.bRngIsButtonPressed = new bool[5];
            globalVar.bPsIsButtonPressed = new bool[5];
            globalVar.bLdIsButtonPressed = new bool[5];
            globalVar.bLdIsButtonPressedA = new bool[5];
            globalVar.bLdIsButtonPressedB = new bool[5];
            globalVar.bLVLIsButtonPressed = new bool[5];
            globalVar.bLVLIsButtonPressedA = new bool[5];
            globalVar.bLVLIsButtonPressedB = new bool[5];
            globalVar.bPsIsButtonPressed = new bool[5];
            globalVar.bPsIsButtonPressedA = new bool[5];
            globalVar.bPsIsButtonPressedB = new bool[5];
            globalVar.bRngIsButtonPressed = new bool[5];
            globalVar.bRngIsButtonPressedA = new bool[5];
            globalVar.bRngIsButtonPressedB = new bool[5];
            globalVar.bDYNIsButtonPressed = new bool[5];
            globalVar.bDYNIsButtonPressedA = new bool[5];
            globalVar.bDYNIsButtonPressedB = new bool[5];
            globalVar.bPsValueIsBeingSet = new bool[5];
            globalVar.bPsValueIsBeingSetA = new bool[5];
            globalVar.bPsValueIsBeingSetB = new bool[5];
            globalVar.bSSIsButtonPressed = new bool[5];
            globalVar.bShortIsButtonPressed = new bool[5];
            globalVar.bOPPIsButtonPressed = new bool[5];
            globalVar.bOCPIsButtonPressed = new bool[5];
            globalVar.bDIMIsButtonPressed = new bool[5];
            // LoadLastSettings sets this for hardware buses; it starts false in the loop below.
            globalVar.bPauseMeasurement = new bool[5];

            // Per-slot file-name flags and paths, kept separately for the main input and inputs A
            // and B.
            globalVar.bFileNameCreated = new bool[5];
            globalVar.bFileNameCreatedA = new bool[5];
            globalVar.bFileNameCreatedB = new bool[5];
            globalVar.sPathFileName = new string[5];
            globalVar.sPathFileNameA = new string[5];
            globalVar.sPathFileNameB = new string[5];

            // LoadSimSettings fills the dynamic high and low times from settings.
            globalVar.dDYNtimeHighOn = new double[5];
            globalVar.dDYNtimeHighOnA = new double[5];
            globalVar.dDYNtimeHighOnB = new double[5];
            globalVar.dDYNtimeLowOn = new double[5];
            globalVar.dDYNtimeLowOnA = new double[5];
            globalVar.dDYNtimeLowOnB = new double[5];

            // The tracking arrays for the dynamic CC, CR and CP modes start at 0 here.
            globalVar.dDYNccTHTrack = new double[5];
            globalVar.dDYNccTLTrack = new double[5];
            globalVar.dDYNccTHTrackA = new double[5];
            globalVar.dDYNccTLTrackA = new double[5];
            globalVar.dDYNccTHTrackB = new double[5];
            globalVar.dDYNccTLTrackB = new double[5];

            globalVar.dDYNcrTHTrack = new double[5];
            globalVar.dDYNcrTLTrack = new double[5];
            globalVar.dDYNcrTHTrackA = new double[5];
            globalVar.dDYNcrTLTrackA = new double[5];
            globalVar.dDYNcrTHTrackB = new double[5];
            globalVar.dDYNcrTLTrackB = new double[5];

            globalVar.dDYNcpTHTrack = new double[5];
            globalVar.dDYNcpTLTrack = new double[5];
            globalVar.dDYNcpTHTrackA = new double[5];
            globalVar.dDYNcpTLTrackA = new double[5];
            globalVar.dDYNcpTHTrackB = new double[5];
            globalVar.dDYNcpTLTrackB = new double[5];

            // Short, OPP and OCP parameters per slot and input start at 0.
            globalVar.bShortCont = new bool[5];
            globalVar.bShortContA = new bool[5];
            globalVar.bShortContB = new bool[5];
            globalVar.dShortTime = new double[5];
            globalVar.dShortTimeA = new double[5];
            globalVar.dShortTimeB = new double[5];
            globalVar.dShortVoltHigh = new double[5];
            globalVar.dShortVoltHighA = new double[5];
            globalVar.dShortVoltHighB = new double[5];
            globalVar.dShortVoltLow = new double[5];
            globalVar.dShortVoltLowA = new double[5];
            globalVar.dShortVoltLowB = new double[5];

            globalVar.dOppStart = new double[5];
            globalVar.dOppStartA = new double[5];
            globalVar.dOppStartB = new double[5];
            globalVar.dOppStep = new double[5];
            globalVar.dOppStepA = new double[5];
            globalVar.dOppStepB = new double[5];
            globalVar.dOppStop = new double[5];
            globalVar.dOppStopA = new double[5];
            globalVar.dOppStopB = new double[5];
            globalVar.dOppVth = new double[5];
            globalVar.dOppVthA = new double[5];
            globalVar.dOppVthB = new double[5];

            globalVar.dOcpStart = new double[5];
            globalVar.dOcpStartA = new double[5];
            globalVar.dOcpStartB = new double[5];
            globalVar.dOcpStep = new double[5];
            globalVar.dOcpStepA = new double[5];
            globalVar.dOcpStepB = new double[5];
            globalVar.dOcpStop = new double[5];
            globalVar.dOcpStopA = new double[5];
            globalVar.dOcpStopB = new double[5];
            globalVar.dOcpVth = new double[5];
            globalVar.dOcpVthA = new double[5];
            globalVar.dOcpVthB = new double[5];

            // The sequence and grid arrays have 17 elements, so indices 1 to 16 work with the same
            // 1-based convention.
            globalVar.sSeqStep = new string[17];
            globalVar.sBankGrid = new string[17];
            globalVar.sStateGrid = new string[17];
            globalVar.sT1Grid = new string[17];
            globalVar.sT2Grid = new string[17];

            // Start values for slots 1 to 4: main mode "2", A and B modes "0", pausing off, and
            // zero measurement strings whose widths show the display format ("000.00" for volts
            // and power, "00.000" for current). LoadInitialSetup later overwrites the mode values.
            for (int i = 1; i < 5; i++)
            {
                globalVar.sMode[i] = "2";
                globalVar.sModeA[i] = "0";
                globalVar.sModeB[i] = "0";
                globalVar.bPauseMeasurement[i] = false;
                globalVar.sMeasVolt[i] = "000.00";
                globalVar.sMeasCurr[i] = "00.000";
                globalVar.sMeasPower[i] = "000.00";
                globalVar.sMeasVoltA[i] = "000.00";
                globalVar.sMeasCurrA[i] = "00.000";
                globalVar.sMeasPowerA[i] = "000.00";
                globalVar.sMeasVoltB[i] = "000.00";
                globalVar.sMeasCurrB[i] = "00.000";
                globalVar.sMeasPowerB[i] = "000.00";
            }
       }

        /// <summary>
        /// Checks for a newer release by reading a small XML file from a fixed web address. This
        /// happens only if the internet check passes and the file answers within 3 seconds; then
        /// the text of the "version" and "url" elements under a "dcloadgui" root is read. Any
        /// exception is swallowed and leaves newVersion null. Version.CompareTo(null) returns a
        /// positive value, so no prompt appears when nothing was read.
        /// </summary>
        private void CheckGuiUpdate()
        {
            string downloadLocation = "";
            string xmlLocation = "http://updates.example/software/dcloadgui.xml";

            // Stays null unless a "version" element is parsed; the comparison below relies on
            // that.
            Version newVersion = null;
            XmlTextReader textReader = null;

            try
            {
                if (MainWindow.CheckForInternetConnection() == true)
                {
                    // This request, with a 3000 ms timeout, only checks that the file can be
                    // reached. Its response is closed unread, and XmlTextReader fetches the file
                    // again.
                    WebRequest checkSite = System.Net.WebRequest.Create(xmlLocation);
                    checkSite.Timeout = 3000;
                    WebResponse chkResponse = checkSite.GetResponse();
                    chkResponse.Close();

                    textReader = new XmlTextReader(xmlLocation);
                    // DTDs in the downloaded file are ignored, not processed.
                    textReader.DtdProcessing = DtdProcessing.Ignore;
                    // MoveToContent skips the declaration and white space; the root element must
                    // be named "dcloadgui", or the file is ignored.
                    textReader.MoveToContent();
                    // Remembers the most recent start tag, so each text node can be matched to the
                    // element it sits in.
                    string elementName = "";

                    // If this is the element node.
                    if ((textReader.NodeType == XmlNodeType.Element) && (textReader.Name == "dcloadgui"))
                    {
                        while (textReader.Read())
                        {
                            if (textReader.NodeType == XmlNodeType.Element)
                                elementName = textReader.Name;
                            else
                                if ((textReader.NodeType == XmlNodeType.Text) && (textReader.HasValue))
                                {
                                    switch (elementName)
                                    {
                                        case "version":
                                            // new Version throws on text it cannot parse. The
                                            // catch below then ends the read and keeps whatever
                                            // was read before.
                                            newVersion = new Version(textReader.Value);
                                            break;
                                        case "url":
                                            downloadLocation = textReader.Value;
                                            break;
                                    }
                                }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is only stored in a local, so failures stay silent. The comparison
                // below still runs with whatever values were read.
                string getMsgFromEx = ex.Message;
            } 
            finally
            {
                // Close the Text Reader.
                if (textReader != null) textReader.Close();
            }

            Version curVersion = Assembly.GetExecutingAssembly().GetName().Version;
            if (curVersion.CompareTo(newVersion) < 0)
            {
                // An invisible 1x1 window with no taskbar entry stays open while the prompt is up.
                // It is closed afterwards if the user declines.
                Window messageOwner = new Window() { AllowsTransparency = true, Background = System.Windows.Media.Brushes.Transparent, WindowStyle = WindowStyle.None, Top = 0, Left = 0, Width = 1, Height = 1, ShowInTaskbar = false };
                messageOwner.Show();
                MessageBoxResult result = MessageBox.Show("An updated version 0." + newVersion.Major + "." + newVersion.Minor + "." + newVersion.Revision + " of GARMENIX DC Load Gui is now available, would you like to download it?", "GARMENIX DC Load Gui - Information", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Information);
                if (result == MessageBoxResult.Yes)
                {
                    Uri downloadUri;
                    // The download address is opened only if it parses as an absolute http or
                    // https URI. Anything else, including an empty url, is skipped.
                    if (Uri.TryCreate(downloadLocation, UriKind.Absolute, out downloadUri) && (downloadUri.Scheme == Uri.UriSchemeHttp || downloadUri.Scheme == Uri.UriSchemeHttps))
                        System.Diagnostics.Process.Start(downloadUri.AbsoluteUri);
                    // Choosing Yes always exits with code 1, even when no valid address was found
                    // to open.
                    Environment.Exit(1);
                }
                messageOwner.Close();
            }
        }

        /// <summary>
        /// Tests connectivity by opening a stream to a public web page. Success returns true and
        /// disposes the stream at once; any exception of any kind returns false.
        /// </summary>
        public static bool CheckForInternetConnection()
        {
            try
            {
                using (var client = new WebClient())
                {
                    using (client.OpenRead("http://www.google.com"))
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the first line of filePath that contains searchContent, or "notfound" if no line
        /// does. An empty searchContent matches the first line, because IndexOf of an empty string
        /// is 0; an empty file gives "notfound". FileMode.Open throws if the file is missing, and
        /// this method does not catch it.
        /// </summary>
        public static string ReadFileContent(string filePath, string searchContent)
        {
            string strLine = null;

            FileStream objStreamFile;
            StreamReader sreader = null;
            objStreamFile = new FileStream(filePath, FileMode.Open);
            sreader = new StreamReader(objStreamFile);

            while ( ( strLine = sreader.ReadLine()) != null)
            {
                // Breaking out keeps the matching line in strLine. Reading to the end leaves
                // strLine null, which becomes "notfound" below.
                if (strLine.IndexOf(searchContent) > -1)
                    break;
            }

            // Both the reader and the stream are closed before returning, whether or not a line
            // matched.
            if (sreader != null) sreader.Close();
            if (objStreamFile != null) objStreamFile.Close();
        
            if (strLine == null)
                strLine = "notfound";
            
            return strLine;
        }

        /// <summary>
        /// Starts a session on the chosen interface. It resets per-session flags and requires a
        /// license match for any hardware bus. The simulation bus takes model strings from the
        /// lists, loads saved simulation settings and hides this window. Serial, GPIB and LAN open
        /// wrCommand, send REMOTE and, on status "00", read the instrument's identity and each
        /// channel's name. The wait cursor set here is cleared on every path that returns normally.
        /// </summary>
        private void ConnectInterface_Click(object sender, RoutedEventArgs e)
        {
            // The exclusive upper bound of the channel loop below. It stays 5, meaning channels 1
            // to 4, unless the identity reply says otherwise.
            int iLoadModelSeriesCnt = 5;

            wrCommand = new CommClass.procCommands();
            gmCmd = new GeneralClass.generalMethods();

            // The module count restarts at 0 on every connect and goes up once per populated slot
            // below.
            globalVar.iModuleCount = 0;
            globalVar.loadIsOn = false;

            // Clears the per-slot button and blink flags left from any earlier session.
            for (int i = 1; i < 5; i++)
            {
                globalVar.bLimitIsButtonPressed[i] = false;
                globalVar.bStartDualMeasIsPressed[i] = false;
                globalVar.bPsValueIsBeingSet[i] = false;
                globalVar.bBlinkingSet[i] = false;
                globalVar.bBlinkingSetA[i] = false;
                globalVar.bBlinkingSetB[i] = false;
            }

            Mouse.OverrideCursor = Cursors.Wait;

            // The license check covers every bus except simulation, which is interface0 as the
            // branch below shows.
            if (interface0.IsChecked == false)
            {
                string lic_key = "notregistered";
                // Stays "notfound" if License.dat is absent.
                string search_content = "notfound";

                // The helper program is started but not waited on. The fixed 1500 ms pause is the
                // only gap between starting it and opening its output file.
                Process.Start("CheckSoftwareLicense.exe");
                System.Threading.Thread.Sleep(1500);

                FileStream objStreamFile;
                StreamReader sreader = null;
                string downloadLocation = AppDomain.CurrentDomain.BaseDirectory + "checklicense.dat";
                // The file is opened outside the try, so a missing checklicense.dat throws out of
                // this handler with the wait cursor still set.
                objStreamFile = new FileStream(downloadLocation, FileMode.Open);
                sreader = new StreamReader(objStreamFile);

                try
                {
                    // Only the first line of the file is used as the key.
                    lic_key = sreader.ReadLine();
                }
                catch (Exception ex)
                {
                    string exMsg = ex.Message;
                    System.Windows.MessageBox.Show(exMsg, "Reading File Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                finally
                {
                    if (sreader != null) sreader.Close();
                    if (objStreamFile != null) objStreamFile.Close();
                }

                string licFile = AppDomain.CurrentDomain.BaseDirectory + "License.dat";
                // If License.dat exists, it is searched for a line that contains the key.
                if (File.Exists("License.dat"))
                    search_content = ReadFileContent(licFile, lic_key);

                // Passes when the returned text contains the key. Otherwise the unregistered
                // dialog is shown modally, the cursor is reset, and the connect attempt ends
                // without opening any interface.
                if (search_content.IndexOf(lic_key) == -1)
                {
                    var unregWin = new Unregistered();
                    unregWin.txtReqReg.Text = "The proper registration code for this software has not " +
                                               "been entered. To request a registration code, click the " +
                                               "bottom link or use one of the contact methods below.\n\n" +
                                               "Requesting registration code through the website, in " +
                                               "the comments section, be sure to enter PC Unique Code(SLxxxx) " +
                                               "which can be queried by selecting 'Help', 'Register', from the " +
                                               "main window of the GUI.\n\n" +
                                               "Northwind Test Equipment\n" +
                                               "100 Example Road\n" +
                                               "Springfield, ST 00000\n" +
                                               "USA\n\n" +
                                               "Phone Numbers\n" +
                                               "USA Toll-free: +1 (800)555-0100\n" +
                                               "Phone: +1 (555)555-0101\n" +
                                               "Fax: +1 (555)555-0102\n" +
                                               "Web: http://www.northwind-test.example\n\n" +
                                               "After you receive your registration code, choose " +
                                               "\"Register...\" from the Help menu\n";
                    Mouse.OverrideCursor = Cursors.Arrow;
                    unregWin.ShowDialog();
                    return;
                }
            }

            if (interface0.IsChecked == true)
            {
                    // Fills sModelStr for slots 1 to 4 from the list selections and counts each
                    // slot not set to "NONE" in iModuleCount.
                    for (int i = 1; i < 5; i++)
                    {
                        if (modelSeries4.IsChecked == true)
                        {
                            globalVar.iModelSeries = 4;
                            if (i == 1)
                            {
                                // The model name is the text before "(" with all spaces removed.
                                // E.g. "          41L0630         (60V/30A-150W) ..." gives
                                // "41L0630". The NONE row has no "(", so it gives "NONE".
                                string[] model_string = comboBoxM1.SelectedValue.ToString().Split('(');
                                model_string[0] = model_string[0].Replace(" ", "");
                                globalVar.sModelStr[i] = model_string[0];
                                // The list index goes into iRegSimModule, which is what
                                // SelectInterface reapplies to the list.
                                globalVar.iRegSimModule[i] = comboBoxM1.SelectedIndex;
                            }
                            else if (i == 2)
                            {
                                string[] model_string = comboBoxM2.SelectedValue.ToString().Split('(');
                                model_string[0] = model_string[0].Replace(" ", "");
                                globalVar.sModelStr[i] = model_string[0];
                                globalVar.iRegSimModule[i] = comboBoxM2.SelectedIndex;
                            }
                            else if (i == 3)
                            {
                                string[] model_string = comboBoxM3.SelectedValue.ToString().Split('(');
                                model_string[0] = model_string[0].Replace(" ", "");
                                globalVar.sModelStr[i] = model_string[0];
                                globalVar.iRegSimModule[i] = comboBoxM3.SelectedIndex;
                            }
                            else if (i == 4)
                            {
                                string[] model_string = comboBoxM4.SelectedValue.ToString().Split('(');
                                model_string[0] = model_string[0].Replace(" ", "");
                                globalVar.sModelStr[i] = model_string[0];
                                globalVar.iRegSimModule[i] = comboBoxM4.SelectedIndex;
                            }
                        }
                        else
                        {
                            // Series 5 uses one chassis list for slot 1 only. Slots 2 to 4 are
                            // always "NONE", so at most one module is counted.
                            globalVar.iModelSeries = 5;
                            if (i == 1)
                            {
                                string[] model_string = wcomboBoxC1.SelectedValue.ToString().Split('(');
                                model_string[0] = model_string[0].Replace(" ", "");
                                globalVar.sModelStr[i] = model_string[0];
                                // The chassis list index is kept the same way for SelectInterface
                                // to reapply.
                                globalVar.iRegChassisID[i] = wcomboBoxC1.SelectedIndex;
                            }
                            else if (i == 2)
                            {
                                globalVar.sModelStr[i] = "NONE";
                            }
                            else if (i == 3)
                            {
                                globalVar.sModelStr[i] = "NONE";
                            }
                            else if (i == 4)
                            {
                                globalVar.sModelStr[i] = "NONE";
                            }
                        }

                        if (globalVar.sModelStr[i] != "NONE")
                            globalVar.iModuleCount++;
                    }

                    // The saved simulation settings are loaded only after sModelStr is set: first
                    // supply setpoints, then button states, then module setpoints.
                    LoadSimPsSetting();

                    LoadSimFuncButtons();

                    LoadSimModSettings();

                    // Hides this window. What follows depends on the ProgressBar constructed
                    // below, whose reference is not kept here.
                    Hide();

                    // Bus 0 skips the hardware block further down.
                    globalVar.iInterfaceBus = 0;
                    ProgressBar loadProg = new ProgressBar();
            }
            else if (interface1.IsChecked == true)
            {
                globalVar.iInterfaceBus = 1;
                // Reading selected port from the combo box
                globalVar.sInput = comboBoxPort.Text;
                // Takes the port name from a caption such as "USB Serial Device (COM3)". Cutting
                // at ")" leaves "USB Serial Device (COM3", and taking the text after "(" leaves
                // "COM3". Text without ")" is used as typed.
                globalVar.sPORT = (globalVar.sInput.IndexOf(')') > -1) ? globalVar.sInput.Remove(globalVar.sInput.IndexOf(')')).Substring(globalVar.sInput.IndexOf('(') + 1) : globalVar.sInput;

                // Reading the baud rate for desired port
                globalVar.sPortName = globalVar.sPORT;
                // Int32.Parse of the list text throws FormatException if the text is not a whole
                // number.
                globalVar.iBaudRate = Int32.Parse(comboBoxbaudRate.Text);

                // Channel 0 is the connection that every later write and query in this method
                // uses; for serial, the third argument is the baud rate.
                wrCommand.OpenConnection(0, globalVar.sPortName, globalVar.iBaudRate, 0);

                // Stores list positions, the same form LoadInitialSetup reads them in.
                globalVar.iRegPort = comboBoxPort.SelectedIndex;
                globalVar.iRegBaudRate = comboBoxbaudRate.SelectedIndex;

                // Only the serial path checks bPortOpen right after opening. If the port did not
                // open, the method ends here with the cursor reset and the window still shown.
                if (!globalVar.bPortOpen)
                {
                    Mouse.OverrideCursor = null;
                    return;
                }
            }
            else if (interface2.IsChecked == true)
            {
                globalVar.iInterfaceBus = 2;
                globalVar.sGpibDevice = comboBoxID.Text;
                globalVar.sGpibPaddress = comboBoxPA.Text;

                // "None" is stored as secondary address "0"; otherwise the chosen number, 96 to
                // 124, is kept.
                if (comboBoxSA.Text == "None")
                    globalVar.sGpibSaddress = "0";
                else
                    globalVar.sGpibSaddress = comboBoxSA.Text;

                // Passes the board text and the primary and secondary addresses; Int32.Parse
                // throws on any value that is not numeric.
                wrCommand.OpenConnection(0, globalVar.sGpibDevice, Int32.Parse(globalVar.sGpibPaddress), Int32.Parse(globalVar.sGpibSaddress));
            }
            else if (interface3.IsChecked == true)
            {
                globalVar.iInterfaceBus = 3;
                globalVar.sIPaddress = txtIPaddress.Text;
                // The LAN port comes from a text box and throws FormatException if it is not a
                // whole number.
                globalVar.iIPport = Int32.Parse(txtIPport.Text);
                wrCommand.OpenConnection(0, globalVar.sIPaddress, globalVar.iIPport, 0);
            }

            // For every bus, simulation included, the model series follows the radio button and
            // overrides the value set inside the loop above.
            if (modelSeries4.IsChecked == true)
                globalVar.iModelSeries = 4;
            else
                globalVar.iModelSeries = 5;

            // Hardware buses only. The status of the REMOTE write decides success, and
            // LoadLastSettings runs before that status is checked.
            if (globalVar.iInterfaceBus > 0)
            {
                globalVar.sIoStatus = wrCommand.WriteData(0, "REMOTE\n");
                //Read last setting
                LoadLastSettings();

                // Only the exact status string "00" counts as connected. Anything else shows a
                // warning for the bus in use and closes channel 0.
                if (globalVar.sIoStatus == "00")
                {
                    Hide();
                    // The window is hidden before the queries, so it stays hidden even while the
                    // channel names are read.
                    string readString = wrCommand.QueryData(0, "*IDN?\n");

                    string[] sIdnFields = readString.Split(',');
                    // The second comma-separated field of the identity reply is split at ":", and
                    // its first part names the mainframe; e.g. "A,44M02:1,B" yields "44M02".
                    string[] sModelFields = sIdnFields[1].Split(':');

                    if (modelSeries4.IsChecked == true)
                    {
                        // The mainframe code sets how many channels are read. "44M01" sets the
                        // bound to 2, so only channel 1 is read and slots 2 to 4 are marked
                        // "NULL". "44M02" reads channels 1 and 2. "44M04", and any code not
                        // listed, keeps the bound at 5, so channels 1 to 4 are read.
                        if (sModelFields[0] == "44M01")
                        {
                            iLoadModelSeriesCnt = 2;
                            globalVar.sModelStr[2] = "NULL";
                            globalVar.sModelStr[3] = "NULL";
                            globalVar.sModelStr[4] = "NULL";
                        }
                        else if (sModelFields[0] == "44M02")
                        {
                            iLoadModelSeriesCnt = 3;
                            globalVar.sModelStr[3] = "NULL";
                            globalVar.sModelStr[4] = "NULL";
                        }
                        else if (sModelFields[0] == "44M04")
                        {
                            iLoadModelSeriesCnt = 5;
                        }
                    }
                    else
                    {
                        // Series 5 reads only channel 1 and marks slots 2 to 4 "NULL".
                        iLoadModelSeriesCnt = 2;
                        globalVar.sModelStr[2] = "NULL";
                        globalVar.sModelStr[3] = "NULL";
                        globalVar.sModelStr[4] = "NULL";
                    }

                    // For each channel, CHAN n selects it and Name? returns its model. Spaces, CR
                    // and LF are stripped, so " 41L0630\r\n" becomes "41L0630". Channels that
                    // answer "NULL" are not counted.
                    for (int i = 1; i < iLoadModelSeriesCnt; i++)
                    {
                        string strChannel = i.ToString();
                        string strChan = "CHAN " + strChannel + "\n";
                        wrCommand.WriteData(0, strChan);
                        globalVar.sModelStr[i] = wrCommand.QueryData(0, "Name?\n");
                        globalVar.sModelStr[i] = globalVar.sModelStr[i].Replace(" ", "").Replace("\r", "").Replace("\n", "");
                        if (globalVar.sModelStr[i] != "NULL")
                            globalVar.iModuleCount++;
                    }

                    // As in the simulation path, a ProgressBar is constructed and its reference
                    // dropped, with this window already hidden.
                    ProgressBar loadProg = new ProgressBar();
                }
                else
                {
                    // The warning text depends on the bus: COM port for serial, address for GPIB,
                    // IP address for LAN.
                    if (globalVar.iInterfaceBus == 1)
                        System.Windows.MessageBox.Show("Connection failed. Please verify cable is connected or selected COM port is available...", "Communication Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    else if (globalVar.iInterfaceBus == 2)
                        System.Windows.MessageBox.Show("Connection failed. Please verify cable is connected or selected GPIB address is corrrect...", "Communication Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    else if (globalVar.iInterfaceBus == 3)
                        System.Windows.MessageBox.Show("Connection failed. Please verify cable is connected or selected IP address is valid...", "Communication Error", MessageBoxButton.OK, MessageBoxImage.Warning);

                    // Channel 0 is closed after the warning. The window was not hidden on this
                    // path, so another attempt can be made from it.
                    wrCommand.CloseConnection(0);
                }
            }
            // Reached after a hardware connect succeeds or fails and after a simulation start. The
            // early returns above reset the cursor themselves.
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Fills the four series 4 module lists and the series 5 chassis list, and reads the
        /// dynamic timing values. List positions matter: iRegSimModule and iRegChassisID store
        /// SelectedIndex, so inserting or reordering entries changes what a saved setting selects.
        /// Only ManagementException is caught, so a FormatException from Double.Parse leaves this
        /// method.
        /// </summary>
        private void LoadSimSettings()
        {
            try
            {
                // Series 4
                comboBoxM1.Items.Add("          NONE                                            ");
                // The //n markers give each entry's list index; index 0 is the NONE row.
                comboBoxM1.Items.Add("          41L0630         (60V/30A-150W)                                Single Input    "); //1
                comboBoxM1.Items.Add("          41L0660         (60V/60A-300W)                                Single Input    "); //2
                comboBoxM1.Items.Add("          41L2512         (250V/12A-300W)                              Single Input    "); //3
                comboBoxM1.Items.Add("          41L5012         (500V/12A-300W)                              Single Input    "); //4
                comboBoxM1.Items.Add("          41L0615         (60V/15A-75W)                                  Single Input    "); //5
                comboBoxM1.Items.Add("          41D3002        (300V/2A-150W)                                Single Input LED"); //6
                comboBoxM1.Items.Add("          41D1020        (100V/20A-300W)                              Single Input LED"); //7
                comboBoxM1.Items.Add("          41D5002        (500V/2A-300W)                                Single Input LED"); //8
                comboBoxM1.Items.Add("          41D3024        (300V/24A-300W)                              Single Input LED"); //9
                comboBoxM1.Items.Add("          41D5012        (500V/12A-300W)                              Single Input LED"); //10
                comboBoxM1.Items.Add("          41D5024        (500V/24A-300W)                              Single Input LED"); //11
                comboBoxM1.Items.Add("          42D5003        (500V/0.6A-240W, 500V/2.4-240W)  Dual Input LED  "); //12
                comboBoxM1.Items.Add("          42D5006        (500V/6.0A-150W, 500V/6.0-150W)  Dual Input LED  "); //13
                comboBoxM1.Items.Add("          42L0860         (80V/60A-250W, 80V/6A-50W)         Dual Input      "); //14
                comboBoxM1.Items.Add("          42L0824         (80V/24A-120W, 80/24A-120W)       Dual Input      "); //15
                comboBoxM1.Items.Add("          42L0803         (80V/3A-40W, 80V/3A-40W)             Dual Input      "); //16

                // The other three slot lists hold the same entries in the same order, so a saved
                // index means the same model in every slot.
                comboBoxM2.Items.Add("          NONE                                            ");
                comboBoxM2.Items.Add("          41L0630         (60V/30A-150W)                                Single Input    "); //1
                comboBoxM2.Items.Add("          41L0660         (60V/60A-300W)                                Single Input    "); //2
                comboBoxM2.Items.Add("          41L2512         (250V/12A-300W)                              Single Input    "); //3
                comboBoxM2.Items.Add("          41L5012         (500V/12A-300W)                              Single Input    "); //4
                comboBoxM2.Items.Add("          41L0615         (60V/15A-75W)                                  Single Input    "); //5
                comboBoxM2.Items.Add("          41D3002        (300V/2A-150W)                                Single Input LED"); //6
                comboBoxM2.Items.Add("          41D1020        (100V/20A-300W)                              Single Input LED"); //7
                comboBoxM2.Items.Add("          41D5002        (500V/2A-300W)                                Single Input LED"); //8
                comboBoxM2.Items.Add("          41D3024        (300V/24A-300W)                              Single Input LED"); //9
                comboBoxM2.Items.Add("          41D5012        (500V/12A-300W)                              Single Input LED"); //10
                comboBoxM2.Items.Add("          41D5024        (500V/24A-300W)                              Single Input LED"); //11
                comboBoxM2.Items.Add("          42D5003        (500V/0.6A-240W, 500V/2.4-240W)  Dual Input LED  "); //12
                comboBoxM2.Items.Add("          42D5006        (500V/6.0A-150W, 500V/6.0-150W)  Dual Input LED  "); //13
                comboBoxM2.Items.Add("          42L0860         (80V/60A-250W, 80V/6A-50W)         Dual Input      "); //14
                comboBoxM2.Items.Add("          42L0824         (80V/24A-120W, 80/24A-120W)       Dual Input      "); //15
                comboBoxM2.Items.Add("          42L0803         (80V/3A-40W, 80V/3A-40W)             Dual Input      "); //16

                comboBoxM3.Items.Add("          NONE                                            ");
                comboBoxM3.Items.Add("          41L0630         (60V/30A-150W)                                Single Input    "); //1
                comboBoxM3.Items.Add("          41L0660         (60V/60A-300W)                                Single Input    "); //2
                comboBoxM3.Items.Add("          41L2512         (250V/12A-300W)                              Single Input    "); //3
                comboBoxM3.Items.Add("          41L5012         (500V/12A-300W)                              Single Input    "); //4
                comboBoxM3.Items.Add("          41L0615         (60V/15A-75W)                                  Single Input    "); //5
                comboBoxM3.Items.Add("          41D3002        (300V/2A-150W)                                Single Input LED"); //6
                comboBoxM3.Items.Add("          41D1020        (100V/20A-300W)                              Single Input LED"); //7
                comboBoxM3.Items.Add("          41D5002        (500V/2A-300W)                                Single Input LED"); //8
                comboBoxM3.Items.Add("          41D3024        (300V/24A-300W)                              Single Input LED"); //9
                comboBoxM3.Items.Add("          41D5012        (500V/12A-300W)                              Single Input LED"); //10
                comboBoxM3.Items.Add("          41D5024        (500V/24A-300W)                              Single Input LED"); //11
                comboBoxM3.Items.Add("          42D5003        (500V/0.6A-240W, 500V/2.4-240W)  Dual Input LED  "); //12
                comboBoxM3.Items.Add("          42D5006        (500V/6.0A-150W, 500V/6.0-150W)  Dual Input LED  "); //13
                comboBoxM3.Items.Add("          42L0860         (80V/60A-250W, 80V/6A-50W)         Dual Input      "); //14
                comboBoxM3.Items.Add("          42L0824         (80V/24A-120W, 80/24A-120W)       Dual Input      "); //15
                comboBoxM3.Items.Add("          42L0803         (80V/3A-40W, 80V/3A-40W)             Dual Input      "); //16

                comboBoxM4.Items.Add("          NONE                                            ");
                comboBoxM4.Items.Add("          41L0630         (60V/30A-150W)                                Single Input    "); //1
                comboBoxM4.Items.Add("          41L0660         (60V/60A-300W)                                Single Input    "); //2
                comboBoxM4.Items.Add("          41L2512         (250V/12A-300W)                              Single Input    "); //3
                comboBoxM4.Items.Add("          41L5012         (500V/12A-300W)                              Single Input    "); //4
                comboBoxM4.Items.Add("          41L0615         (60V/15A-75W)                                  Single Input    "); //5
                comboBoxM4.Items.Add("          41D3002        (300V/2A-150W)                                Single Input LED"); //6
                comboBoxM4.Items.Add("          41D1020        (100V/20A-300W)                              Single Input LED"); //7
                comboBoxM4.Items.Add("          41D5002        (500V/2A-300W)                                Single Input LED"); //8
                comboBoxM4.Items.Add("          41D3024        (300V/24A-300W)                              Single Input LED"); //9
                comboBoxM4.Items.Add("          41D5012        (500V/12A-300W)                              Single Input LED"); //10
                comboBoxM4.Items.Add("          41D5024        (500V/24A-300W)                              Single Input LED"); //11
                comboBoxM4.Items.Add("          42D5003        (500V/0.6A-240W, 500V/2.4-240W)  Dual Input LED  "); //12
                comboBoxM4.Items.Add("          42D5006        (500V/6.0A-150W, 500V/6.0-150W)  Dual Input LED  "); //13
                comboBoxM4.Items.Add("          42L0860         (80V/60A-250W, 80V/6A-50W)         Dual Input      "); //14
                comboBoxM4.Items.Add("          42L0824         (80V/24A-120W, 80/24A-120W)       Dual Input      "); //15
                comboBoxM4.Items.Add("          42L0803         (80V/3A-40W, 80V/3A-40W)             Dual Input      "); //16

                // Default picks give slots 1 to 4 the first four models. SelectInterface
                // overwrites them with the saved indices when the bus is simulation and the series
                // is 4.
                comboBoxM1.SelectedIndex = 1;
                comboBoxM2.SelectedIndex = 2;
                comboBoxM3.SelectedIndex = 3;
                comboBoxM4.SelectedIndex = 4;

                // Read Sim Dynamic Timing
                for (int i = 1; i < 5; i++)
                {
                    // Each slot's dynamic high and low times come from "ModuleDynSettings" plus
                    // the slot number, default "1000". They are parsed with the invariant culture,
                    // so a "." decimal point reads the same under any system locale.
                    string skeyD = "ModuleDynSettings" + i;
                    string skeyN = "ModuleDynTimeHi" + i;
                    globalVar.dDYNtimeHighOn[i] = Double.Parse(RegClass.registryCall.GetSetting(skeyD, skeyN, "1000"), CultureInfo.InvariantCulture);
                    string skeyF = "ModuleDynTimeLo" + i;
                    globalVar.dDYNtimeLowOn[i] = Double.Parse(RegClass.registryCall.GetSetting(skeyD, skeyF, "1000"), CultureInfo.InvariantCulture);
                }
                for (int i = 1; i < 5; i++)
                {
                    // The A inputs use the same names with "A" appended to both the key and the
                    // value name, e.g. "ModuleDynSettings2A" and "ModuleDynTimeHi2A".
                    string skeyD = "ModuleDynSettings" + i + "A";
                    string skeyN = "ModuleDynTimeHi" + i + "A";
                    globalVar.dDYNtimeHighOnA[i] = Double.Parse(RegClass.registryCall.GetSetting(skeyD, skeyN, "1000"), CultureInfo.InvariantCulture);
                    string skeyF = "ModuleDynTimeLo" + i + "A";
                    globalVar.dDYNtimeLowOnA[i] = Double.Parse(RegClass.registryCall.GetSetting(skeyD, skeyF, "1000"), CultureInfo.InvariantCulture);
                }
                for (int i = 1; i < 5; i++)
                {
                    // The B inputs follow the same pattern with "B".
                    string skeyD = "ModuleDynSettings" + i + "B";
                    string skeyN = "ModuleDynTimeHi" + i + "B";
                    globalVar.dDYNtimeHighOnB[i] = Double.Parse(RegClass.registryCall.GetSetting(skeyD, skeyN, "1000"), CultureInfo.InvariantCulture);
                    string skeyF = "ModuleDynTimeLo" + i + "B";
                    globalVar.dDYNtimeLowOnB[i] = Double.Parse(RegClass.registryCall.GetSetting(skeyD, skeyF, "1000"), CultureInfo.InvariantCulture);
                }

                // Series 5
                wcomboBoxC1.Items.Add("          NONE                                               ");
                // The rows at indices 7, 22 and 40 are blank separators between groups. The //n
                // markers include them, so saved chassis indices line up with these positions.
                wcomboBoxC1.Items.Add("          5L06-12          (60V/120A-600W)                   "); //1 
                wcomboBoxC1.Items.Add("          5L12-12          (60V/120A-1200W)                  "); //2 
                wcomboBoxC1.Items.Add("          5L12-24          (60V/240A-1200W)                  "); //3 
                wcomboBoxC1.Items.Add("          5L18-12          (60V/120A-1800W)                  "); //4 
                wcomboBoxC1.Items.Add("          5L18-24          (60V/240A-1800W)                  "); //5 
                wcomboBoxC1.Items.Add("          5L18-36          (60V/360A-1800W)                  "); //6 
                wcomboBoxC1.Items.Add("                                                             ");
                wcomboBoxC1.Items.Add("          5P024-24        (60V/240A-2400W)                   "); //8 
                wcomboBoxC1.Items.Add("          5P024-48        (60V/480A-2400W)                   "); //9 
                wcomboBoxC1.Items.Add("          5P036-24        (60V/240A-3600W)                   "); //10 
                wcomboBoxC1.Items.Add("          5P036-48        (60V/480A-3600W)                   "); //11 
                wcomboBoxC1.Items.Add("          5P036-72        (60V/720A-3600W)                   "); //12 
                wcomboBoxC1.Items.Add("          5P054-36        (60V/360A-5400W)                   "); //13 
                wcomboBoxC1.Items.Add("          5P054-72        (60V/720A-5400W)                   "); //14 
                wcomboBoxC1.Items.Add("          5P054-99        (60V/1000A-5400W)                  "); //15 
                wcomboBoxC1.Items.Add("          5P072-48        (60V/480A-7200W)                   "); //16 
                wcomboBoxC1.Items.Add("          5P072-96        (60V/960A-7200W)                   "); //17 
                wcomboBoxC1.Items.Add("          5P090-60        (60V/600A-9000W)                   "); //18 
                wcomboBoxC1.Items.Add("          5P108-72        (60V/720A-10800W)                  "); //19 
                wcomboBoxC1.Items.Add("          5P126-84        (60V/840A-12600W)                  "); //20 
                wcomboBoxC1.Items.Add("          5P144-96        (60V/960A-14400W)                  "); //21
                wcomboBoxC1.Items.Add("                                                             ");
                wcomboBoxC1.Items.Add("          5V006-02        (500V/20A-600W)                    "); //23 
                wcomboBoxC1.Items.Add("          5V012-04        (500V/40A-1200W)                   "); //24 
                wcomboBoxC1.Items.Add("          5V018-01        (500V/12A-1800W)                   "); //25 
                wcomboBoxC1.Items.Add("          5V018-06        (500V/60A-1800W)                   "); //26 
                wcomboBoxC1.Items.Add("          5V024-08        (500V/80A-2400W)                   "); //27  
                wcomboBoxC1.Items.Add("          5V036-12        (500V/120A-3600W)                  "); //28 
                wcomboBoxC1.Items.Add("          5V036-02        (500V/24A-3600W)                   "); //29 
                wcomboBoxC1.Items.Add("          5V054-04        (500V/36A-5400W)                   "); //30 
                wcomboBoxC1.Items.Add("          5V054-18        (500V/180A-5400W)                  "); //31 
                wcomboBoxC1.Items.Add("          5V072-05        (500V/48A-7200W)                   "); //32 
                wcomboBoxC1.Items.Add("          5V072-24        (500V/240A-7200W)                  "); //33 
                wcomboBoxC1.Items.Add("          5V090-06        (500V/60A-9000W)                   "); //34 
                wcomboBoxC1.Items.Add("          5V090-30        (500V/300A-9000W)                  "); //35 
                wcomboBoxC1.Items.Add("          5V108-36        (500V/360A-10800W)                 "); //36 
                wcomboBoxC1.Items.Add("          5V108-07        (500V/72A-10800W)                  "); //37 
                wcomboBoxC1.Items.Add("          5V126-42        (500V/420A-12600W)                 "); //38 
                wcomboBoxC1.Items.Add("          5V144-50        (500V/500A-14400W)                 "); //39 
                wcomboBoxC1.Items.Add("                                                             "); 
                wcomboBoxC1.Items.Add("          5VP05-100      (60V/1000A-5000W)                  "); //41 
                wcomboBoxC1.Items.Add("          5VP10-100      (60V/1000A-10000W)                 "); //42 
                wcomboBoxC1.Items.Add("          5VP15-100      (60V/1000A-15000W)                 "); //43 
                wcomboBoxC1.Items.Add("          5VP20-100      (60V/1000A-20000W)                 "); //44 
                wcomboBoxC1.Items.Add("          5VP20-100-01 (120V/1000A-20000W)                  "); //45 
                wcomboBoxC1.Items.Add("          5VP25-100      (60V/1000A-25000W)                 "); //46 
                wcomboBoxC1.Items.Add("          5VP30-100      (60V/1000A-30000W)                 "); //47 
                wcomboBoxC1.Items.Add("          5VP05-16        (60V/160A-5000W)                   "); //48 
                wcomboBoxC1.Items.Add("          5VP10-32        (60V/320A-10000W)                  "); //49 
                wcomboBoxC1.Items.Add("          5VP15-48        (600V/480A-15000W)                  "); //50 
                wcomboBoxC1.Items.Add("          5VP20-64        (600V/640A-20000W)                  "); //51 
                wcomboBoxC1.Items.Add("          5VP25-80        (600V/800A-25000W)                  "); //52 
                wcomboBoxC1.Items.Add("          5VP30-96        (600V/960A-30000W)                  "); //53 
                wcomboBoxC1.Items.Add("          5VP05-05        (1000V/50A-5000W)                    "); //54 
                wcomboBoxC1.Items.Add("          5VP10-10        (1000V/100A-10000W)                  "); //55 
                wcomboBoxC1.Items.Add("          5VP15-15        (1000V/150A-15000W)                  "); //56 
                wcomboBoxC1.Items.Add("          5VP20-20        (1000V/200A-20000W)                  "); //57 
                wcomboBoxC1.Items.Add("          5VP25-25        (1000V/250A-25000W)                  "); //58 
                wcomboBoxC1.Items.Add("          5VP30-30        (1000V/300A-30000W)                  "); //59 
                wcomboBoxC1.Items.Add("          5VP35-35        (1000V/350A-35000W)                  "); //60 
                wcomboBoxC1.Items.Add("          5VP40-40        (1000V/400A-40000W)                  "); //61 
                wcomboBoxC1.Items.Add("          5VP50-21        (600V/210A-50000W)                  "); //62 
                wcomboBoxC1.Items.Add("          5VP60-24        (600V/240A-60000W)                  "); //63 
                wcomboBoxC1.Items.Add("          5VP50-50        (600V/500A-50000W)                  "); //64
                wcomboBoxC1.Items.Add("          5VP60-60        (600V/600A-60000W)                  "); //65 

                // The default chassis pick is index 1; SelectInterface applies the saved one for
                // series 5 simulation.
                wcomboBoxC1.SelectedIndex = 1;
            }
            catch (ManagementException ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the port and baud-rate lists. Ports come from a WMI query over Plug and Play
        /// devices, keeping those whose caption contains "(COM". Both lists are cleared first, so
        /// repeated calls do not duplicate entries, and the selection resets to the first port and
        /// 115200 baud.
        /// </summary>
        private void LoadSerialSettings()
        {
            // Updates all the available serial ports to the COM port list

            try
            {
                // WMI query in the root\CIMV2 namespace; the device search runs when the results
                // are enumerated below.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity");
                comboBoxPort.Items.Clear();
                comboBoxbaudRate.Items.Clear();

                foreach (ManagementObject queryObj in searcher.Get())
                {
                    try
                    {
                        // Each device is checked on its own. A device whose Caption is missing or
                        // cannot be read is skipped by the empty catch, so the scan continues.
                        if (queryObj["Caption"].ToString().Contains("(COM"))
                            comboBoxPort.Items.Add(queryObj["Caption"].ToString());
                    }
                    catch (Exception) { }
                }

                // Updates all the available baud rates to the baud rate list
                comboBoxbaudRate.Items.Add(1200);
                comboBoxbaudRate.Items.Add(2400);
                comboBoxbaudRate.Items.Add(4800);
                comboBoxbaudRate.Items.Add(9600);
                comboBoxbaudRate.Items.Add(19200);
                comboBoxbaudRate.Items.Add(38400);
                comboBoxbaudRate.Items.Add(57600);
                comboBoxbaudRate.Items.Add(115200);
                comboBoxbaudRate.Items.Add(230400);
                comboBoxbaudRate.Items.Add(460800);

                // Index 7 is 115200 in the list just built, which starts with 1200 at index 0.
                comboBoxbaudRate.SelectedIndex = 7;
                comboBoxPort.SelectedIndex = 0;
            }
            catch (ManagementException ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Fills the GPIB choices: board numbers 0 to 5, primary addresses 1 to 31, and for the
        /// secondary address "None" followed by 96 to 124. Each list starts at its first entry.
        /// </summary>
        private void LoadGPIBsettings()
        {
            try
            {
 
                comboBoxID.Items.Clear();
                comboBoxPA.Items.Clear();
                comboBoxSA.Items.Clear();

                for (int iCount = 0; iCount < 6; iCount++)
                    comboBoxID.Items.Add(iCount);

                // List index k holds primary address k+1, the mapping SelectInterface reverses.
                for (int iCount = 1; iCount < 32; iCount++)
                    comboBoxPA.Items.Add(iCount);

                comboBoxSA.Items.Add("None");

                // The bound 125 is exclusive, so 124 is the last value. List index k of 1 or more
                // holds 95 + k, and SelectInterface relies on that mapping.
                for (int iCount = 96; iCount < 125; iCount++)
                    comboBoxSA.Items.Add(iCount);

                comboBoxID.SelectedIndex = 0;
                comboBoxPA.SelectedIndex = 0;
                comboBoxSA.SelectedIndex = 0;
                
            }
            catch (ManagementException ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Double-clicking the port list rescans the ports. This also resets the baud rate to
        /// 115200 and the port to the first entry.
        /// </summary>
        private void comboBoxPort_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            LoadSerialSettings();
        }

        /// <summary>
        /// Switches the form to a bus: 0 simulation, 1 serial, 2 GPIB, 3 LAN. It shows one settings
        /// group and hides the rest, checks the matching radio button, sets the caption ("Start..."
        /// for simulation, "Connect..." otherwise), records the bus in iRegInterfaceBus and
        /// reapplies the saved selections. Any other bus value only updates the series radio
        /// buttons at the end.
        /// </summary>
        private void SelectInterface(int bus)
        {

            if (bus == 0)
            {
                if (globalVar.iModelSeries == 4)
                {
                    grpGPIB.Visibility = System.Windows.Visibility.Hidden;
                    grpRS232.Visibility = System.Windows.Visibility.Hidden;
                    grpSim4.Visibility = System.Windows.Visibility.Visible;

                    grpSim5.Visibility = System.Windows.Visibility.Hidden;
                    grpLAN.Visibility = System.Windows.Visibility.Hidden;
                    interface0.IsChecked = true;
                    ConnectInterface.Content = "Start...";
                    globalVar.iRegInterfaceBus = 0;
                    // Saved list indices from LoadInitialSetup; they must fall inside the lists
                    // LoadSimSettings filled.
                    comboBoxM1.SelectedIndex = globalVar.iRegSimModule[1];
                    comboBoxM2.SelectedIndex = globalVar.iRegSimModule[2];
                    comboBoxM3.SelectedIndex = globalVar.iRegSimModule[3];
                    comboBoxM4.SelectedIndex = globalVar.iRegSimModule[4];
                }
                else
                {
                    grpGPIB.Visibility = System.Windows.Visibility.Hidden;
                    grpRS232.Visibility = System.Windows.Visibility.Hidden;
                    grpSim5.Visibility = System.Windows.Visibility.Visible;

                    grpSim4.Visibility = System.Windows.Visibility.Hidden;
                    grpLAN.Visibility = System.Windows.Visibility.Hidden;
                    interface0.IsChecked = true;
                    ConnectInterface.Content = "Start...";
                    globalVar.iRegInterfaceBus = 0;
                    // Series 5 simulation restores only slot 1's chassis index.
                    wcomboBoxC1.SelectedIndex = globalVar.iRegChassisID[1];
                }
            }
            else if (bus == 1)
            {
                grpGPIB.Visibility = System.Windows.Visibility.Hidden;
                grpRS232.Visibility = System.Windows.Visibility.Visible;
                grpSim4.Visibility = System.Windows.Visibility.Hidden;

                grpSim5.Visibility = System.Windows.Visibility.Hidden;
                grpLAN.Visibility = System.Windows.Visibility.Hidden;
                interface1.IsChecked = true;
                ConnectInterface.Content = "Connect...";
                globalVar.iRegInterfaceBus = 1;

                // The saved port index is applied to the list found at start-up. If the set of
                // ports has changed since it was saved, it can select a different port.
                comboBoxPort.SelectedIndex = globalVar.iRegPort;
                comboBoxbaudRate.SelectedIndex = globalVar.iRegBaudRate;
            }
            else if (bus == 2)
            {
                grpGPIB.Visibility = System.Windows.Visibility.Visible;
                grpRS232.Visibility = System.Windows.Visibility.Hidden;
                grpSim4.Visibility = System.Windows.Visibility.Hidden;

                grpSim5.Visibility = System.Windows.Visibility.Hidden;
                grpLAN.Visibility = System.Windows.Visibility.Hidden;
                interface2.IsChecked = true;
                ConnectInterface.Content = "Connect...";
                globalVar.iRegInterfaceBus = 2;
                // Saved GPIB strings become list positions: board n is index n, and primary
                // address n is index n-1 (e.g. "1" gives 0).
                comboBoxID.SelectedIndex = Int32.Parse(globalVar.sGpibDevice);
                comboBoxPA.SelectedIndex = Int32.Parse(globalVar.sGpibPaddress) - 1;
                // E.g. secondary address "100" gives index 5, the entry for 100, and "0" gives
                // max(0, -95) = 0, the "None" entry.
                comboBoxSA.SelectedIndex = Math.Max(0, Int32.Parse(globalVar.sGpibSaddress) - 95);   // "None" (0), then 96..124
            }
            else if (bus == 3)
            {
                grpLAN.Visibility = System.Windows.Visibility.Visible;

                grpGPIB.Visibility = System.Windows.Visibility.Hidden;
                grpRS232.Visibility = System.Windows.Visibility.Hidden;
                grpSim4.Visibility = System.Windows.Visibility.Hidden;

                grpSim5.Visibility = System.Windows.Visibility.Hidden;
                interface3.IsChecked = true;
                ConnectInterface.Content = "Connect...";
                // LAN has no saved list selection to reapply; LoadInitialSetup already filled the
                // address box.
                globalVar.iRegInterfaceBus = 3;
            }

            // The series radio buttons always follow iModelSeries; any value other than 4 is
            // treated as series 5.
            if (globalVar.iModelSeries == 4)
            {
                modelSeries4.IsChecked = true;
                modelSeries5.IsChecked = false;
            }
            else
            {
                modelSeries4.IsChecked = false;
                modelSeries5.IsChecked = true;
            }
        }

        /// <summary>
        /// Shared by the interface radio buttons. The sender's Name goes to dmCmd.QueryChannel,
        /// which supplies the bus number, and SelectInterface redraws the form for that bus.
        /// </summary>
        private void selectInterface_Click(object sender, RoutedEventArgs e)
        {
            dmCmd = new DisplayClass.displayMethods();
            int bus;
            string devState;

            // The cast assumes the sender is a RadioButton; if it is not, the cast gives null and
            // reading Name throws.
            string strName = (sender as System.Windows.Controls.RadioButton).Name;

            dmCmd.QueryChannel(strName, out bus, out devState);

            SelectInterface(bus);
        }

        /// <summary>
        /// Starts "Etm.exe" by a relative path, resolved against the process's working directory,
        /// without waiting for it.
        /// </summary>
        private void LocateIP_Click(object sender, RoutedEventArgs e)
        {
            string file_path= "Etm.exe";
            Process p= new Process();
            p.StartInfo.FileName = file_path;
            p.Start();
        }

        /// <summary>
        /// With the simulation bus selected, switching series swaps the series 4 module group and
        /// the series 5 chassis group; with any other bus the click changes nothing here. The
        /// series 4 branch restores the saved module indices, while the series 5 branch leaves the
        /// chassis selection as it is.
        /// </summary>
        private void modelSelect_Click(object sender, RoutedEventArgs e)
        {
            if (interface0.IsChecked == true)
            {
                if (modelSeries4.IsChecked == true)
                {
                    grpGPIB.Visibility = System.Windows.Visibility.Hidden;
                    grpRS232.Visibility = System.Windows.Visibility.Hidden;
                    grpSim4.Visibility = System.Windows.Visibility.Visible;

                    grpSim5.Visibility = System.Windows.Visibility.Hidden;
                    grpLAN.Visibility = System.Windows.Visibility.Hidden;
                    interface0.IsChecked = true;
                    ConnectInterface.Content = "Start...";
                    globalVar.iRegInterfaceBus = 0;
                    comboBoxM1.SelectedIndex = globalVar.iRegSimModule[1];
                    comboBoxM2.SelectedIndex = globalVar.iRegSimModule[2];
                    comboBoxM3.SelectedIndex = globalVar.iRegSimModule[3];
                    comboBoxM4.SelectedIndex = globalVar.iRegSimModule[4];
                }
                else
                {
                    grpGPIB.Visibility = System.Windows.Visibility.Hidden;
                    grpRS232.Visibility = System.Windows.Visibility.Hidden;
                    grpSim5.Visibility = System.Windows.Visibility.Visible;

                    grpSim4.Visibility = System.Windows.Visibility.Hidden;
                    grpLAN.Visibility = System.Windows.Visibility.Hidden;
                    interface0.IsChecked = true;
                    ConnectInterface.Content = "Start...";
                    globalVar.iRegInterfaceBus = 0;
                }
            }
        }

        /// <summary>
        /// Shows the registration dialog with this PC's code. A helper program writes the code to
        /// slcode.dat, and after a fixed 1500 ms pause the file's first line is read into the
        /// dialog's label.
        /// </summary>
        private void Register_Click(object sender, RoutedEventArgs e)
        {
            string lic_key = "SL";
            
            var lic = new Register();
            gmCmd = new GeneralClass.generalMethods();

            // The helper is started but not waited on; only the pause below separates it from the
            // read.
            Process.Start("GenerateSLCode.exe");
            System.Threading.Thread.Sleep(1500);

            FileStream objStreamFile;
            StreamReader sreader = null;
            string file_path = AppDomain.CurrentDomain.BaseDirectory + "slcode.dat";
            // The file is opened outside the try, so if it is missing the exception leaves this
            // handler.
            objStreamFile = new FileStream(file_path, FileMode.Open);
            sreader = new StreamReader(objStreamFile);
            try
            {
                // Replaces the "SL" start value; if reading fails, a warning is shown and "SL"
                // stays in the label.
                lic_key = sreader.ReadLine();
            }
            catch (Exception ex)
            {
                string exMsg = ex.Message;
                System.Windows.MessageBox.Show(exMsg, "Reading File Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            finally
            {
                if (sreader != null) sreader.Close();
                if (objStreamFile != null) objStreamFile.Close();
            }
            // The code is placed after fixed label text, and the dialog's txtCpuID box gets focus
            // before the dialog opens modally.
            lic.lblCpuID.Content = ("PC Unique Code :                      " + lic_key);
            lic.txtCpuID.Focus();
            lic.ShowDialog();
        }

        /// <summary>
        /// Opens the help file at a path relative to the working directory through Process.Start,
        /// without waiting.
        /// </summary>
        private void HelpContents_Click(object sender, RoutedEventArgs e)
        {            
            string file_path="";
            file_path = "HelpFiles\\GARMENIX DC Load Gui Help.chm";
            Process p = new Process();
            p.StartInfo.FileName = file_path;
            p.Start();
        }

        /// <summary>
        /// Shows the about window modally; this window waits until it closes.
        /// </summary>
        private void AboutGui_Click(object sender, RoutedEventArgs e)
        {
            var about_win = new AboutGui();
            about_win.ShowDialog();
        }

        /// <summary>
        /// Delegates to LaunchHomePage.
        /// </summary>
        private void GotoHomePage_Click(object sender, RoutedEventArgs e)
        {
            LaunchHomePage();
        }

        /// <summary>
        /// Passes a fixed web address to Process.Start to open the home page.
        /// </summary>
        private void LaunchHomePage()
        {
            Process.Start("http://northwind-test.example/English/Home.aspx");
        }
    }
}
