/*
 * Sends text commands to a bus instrument through CommClass.procCommands and, when
 * WelsaLix.globalVar.iInterfaceBus is 0, keeps the same settings in the globalVar simulation
 * arrays instead of relying on instrument replies. Each method that talks to the bus builds a new
 * procCommands in ioCmd first, so no connection object is carried between calls. MeasureData
 * selects a channel with "CHAN" and then reads voltage, current and power into per-module string
 * arrays, handling A and B sub-channels on modules whose iDisplayModule value exceeds 1.
 * SetCurrentState and GetCurrentState follow the same pattern: pick the low or high level (from
 * the "LEV?" reply or the level-button flags), then write or read the matching LOW/HIGH setting
 * for CC, CR, CV or CP mode. GetCurrentState then normalises the text to a point decimal and
 * reformats it with the format string from displayMethods.QueryNumberFormat.
 */
using System;

namespace BusClass
{
    public class busMethods
    {
        /// <summary>
        /// Replaced with a fresh instance at the start of every bus method, so no method depends on
        /// what a previous call left here.
        /// </summary>
        private CommClass.procCommands ioCmd { get; set; }
        /// <summary>
        /// Used only by SetRemote, which assigns a new MainTab to it each time.
        /// </summary>
        private WelsaLix.MainTab mtWin { get; set; }
        /// <summary>
        /// Assigned in GetCurrentState only, where it supplies the number format for the returned
        /// value.
        /// </summary>
        private DisplayClass.displayMethods dmCmd { get; set; }

        /// <summary>
        /// Sends "REMOTE" and then calls SetRemoteDisplay on a newly created MainTab, not on one
        /// stored earlier.
        /// </summary>
        public void SetRemote()
        {
            ioCmd = new CommClass.procCommands();
            // The first argument is 0 in every WriteData and QueryData call in this class, so all
            // traffic goes to the same target.
            ioCmd.WriteData(0, "REMOTE\n");
            mtWin = new WelsaLix.MainTab();
            mtWin.SetRemoteDisplay();
        }

        /// <summary>
        /// Sends "LOCAL" only; unlike SetRemote it makes no display call.
        /// </summary>
        public void SetLocal()
        {
            ioCmd = new CommClass.procCommands();
            ioCmd.WriteData(0, "LOCAL\n");
        }

        /// <summary>
        /// Sends "CLR"; the result of WriteData is not kept.
        /// </summary>
        public void ClearError()
        {
            ioCmd = new CommClass.procCommands();
            ioCmd.WriteData(0, "CLR\n");
        }

        /// <summary>
        /// Returns the QueryData reply unchanged; ReportError turns such a code into text.
        /// </summary>
        public string ErrorQuery()
        {
            ioCmd = new CommClass.procCommands();
            return ioCmd.QueryData(0, "ERR?\n");
        }

        /// <summary>
        /// Only the exact string "20" maps to "Syntax Error"; every other input, including an empty
        /// string or null, yields "No Error".
        /// </summary>
        public string ReportError(string err)
        {
            string e = "No Error";
            if (err == "20")
                e = "Syntax Error";
            return e;
        }

        /// <summary>
        /// Expects module "1" to "4"; for any other string j stays 1 and, when a bus is active,
        /// int.Parse(module) throws on a non-numeric value. Results are stored as the raw reply
        /// strings, indexed by the module number.
        /// </summary>
        public void MeasureData(string module)
        {
            Random rnd = new Random();
            ioCmd = new CommClass.procCommands();
            // j is the sub-channel count (1 = one channel addressed by the module number, 2 = an
            // A/B pair). chA and chB become e.g. "3A" and "3B" for module "3"; otherwise they keep
            // the plain "A" and "B".
            int j = 1;
            string chA = "A";
            string chB = "B";

            // The four branches are the same apart from the literal compared, and each reads
            // iDisplayModule at the parsed number, so entries 1 to 4 must exist.
            if (module == "1")
            {
                if (WelsaLix.globalVar.iDisplayModule[int.Parse(module)] > 1)
                {
                    j = 2;
                    chA = module + "A";
                    chB = module + "B";
                }
            }
            else if (module == "2")
            {
                if (WelsaLix.globalVar.iDisplayModule[int.Parse(module)] > 1)
                {
                    j = 2;
                    chA = module + "A";
                    chB = module + "B";
                }
            }
            else if (module == "3")
            {
                if (WelsaLix.globalVar.iDisplayModule[int.Parse(module)] > 1)
                {
                    j = 2;
                    chA = module + "A";
                    chB = module + "B";
                }
            }
            else if (module == "4")
            {
                if (WelsaLix.globalVar.iDisplayModule[int.Parse(module)] > 1)
                {
                    j = 2;
                    chA = module + "A";
                    chB = module + "B";
                }
            }
            
            // Single-channel path: the channel is addressed by the bare module number, e.g. "CHAN
            // 2".
            if (j == 1)
            {
                // With iInterfaceBus at 0 nothing is measured, and the measurement arrays keep
                // their previous contents.
                if (WelsaLix.globalVar.iInterfaceBus > 0)
                {
                    // The channel must be selected before the three MEAS queries, because they
                    // apply to whichever channel was last chosen; sIoStatus holds only the status
                    // of the latest write.
                    WelsaLix.globalVar.sIoStatus = ioCmd.WriteData(0, "CHAN " + module + "\n");

                    // The module number is parsed again for each index; "2" stores into entry 2 of
                    // sMeasVolt, sMeasCurr and sMeasPower.
                    WelsaLix.globalVar.sMeasVolt[int.Parse(module)] = ioCmd.QueryData(0, "MEAS:VOLT?\n");

                    WelsaLix.globalVar.sMeasCurr[int.Parse(module)] = ioCmd.QueryData(0, "MEAS:CURR?\n");

                    WelsaLix.globalVar.sMeasPower[int.Parse(module)] = ioCmd.QueryData(0, "MEAS:POW?\n");
                }
            }
            else
            {
                // Dual-channel path: results go to the A or B arrays, and iInterfaceBus at 0 again
                // leaves them untouched.
                if (WelsaLix.globalVar.iInterfaceBus > 0)
                {
                    // With iMeasOptSelected at 1 only the selected sub-channel is measured;
                    // otherwise both are measured in turn unless measurement is paused.
                    if (WelsaLix.globalVar.iMeasOptSelected[int.Parse(module)] == 1)
                    {
                        // iChannelSelected 1 means A; any other value picks B.
                        if (WelsaLix.globalVar.iChannelSelected[int.Parse(module)] == 1)
                        {
                            WelsaLix.globalVar.sIoStatus = ioCmd.WriteData(0, "CHAN " + chA + "\n");

                            WelsaLix.globalVar.sMeasVoltA[int.Parse(module)] = ioCmd.QueryData(0, "MEAS:VOLT?\n");

                            WelsaLix.globalVar.sMeasCurrA[int.Parse(module)] = ioCmd.QueryData(0, "MEAS:CURR?\n");

                            WelsaLix.globalVar.sMeasPowerA[int.Parse(module)] = ioCmd.QueryData(0, "MEAS:POW?\n");
                        }
                        else
                        {
                            WelsaLix.globalVar.sIoStatus = ioCmd.WriteData(0, "CHAN " + chB + "\n");

                            WelsaLix.globalVar.sMeasVoltB[int.Parse(module)] = ioCmd.QueryData(0, "MEAS:VOLT?\n");

                            WelsaLix.globalVar.sMeasCurrB[int.Parse(module)] = ioCmd.QueryData(0, "MEAS:CURR?\n");

                            WelsaLix.globalVar.sMeasPowerB[int.Parse(module)] = ioCmd.QueryData(0, "MEAS:POW?\n");
                        }
                    }
                    else
                    {
                        // When bPauseMeasurement is true for this module, neither sub-channel is
                        // read and the A and B arrays keep their old values.
                        if (WelsaLix.globalVar.bPauseMeasurement[int.Parse(module)] == false)
                        {
                            WelsaLix.globalVar.sIoStatus = ioCmd.WriteData(0, "CHAN " + chA + "\n");

                            WelsaLix.globalVar.sMeasVoltA[int.Parse(module)] = ioCmd.QueryData(0, "MEAS:VOLT?\n");

                            WelsaLix.globalVar.sMeasCurrA[int.Parse(module)] = ioCmd.QueryData(0, "MEAS:CURR?\n");

                            WelsaLix.globalVar.sMeasPowerA[int.Parse(module)] = ioCmd.QueryData(0, "MEAS:POW?\n");

                            // B is selected only after all three A replies are read, so each set
                            // of readings belongs to one channel.
                            WelsaLix.globalVar.sIoStatus = ioCmd.WriteData(0, "CHAN " + chB + "\n");

                            WelsaLix.globalVar.sMeasVoltB[int.Parse(module)] = ioCmd.QueryData(0, "MEAS:VOLT?\n");

                            WelsaLix.globalVar.sMeasCurrB[int.Parse(module)] = ioCmd.QueryData(0, "MEAS:CURR?\n");

                            WelsaLix.globalVar.sMeasPowerB[int.Parse(module)] = ioCmd.QueryData(0, "MEAS:POW?\n");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// module is a number with an optional "A" or "B" suffix, e.g. "2" or "2B"; currMode "CC",
        /// "CR", "CV" or "CP" picks the setting. Any other mode sends only the CHAN and LEV?
        /// commands. In simulation (iInterfaceBus 0) the value is also stored in the sSim arrays,
        /// with clamping and a low-versus-high check.
        /// </summary>
        public void SetCurrentState(string module, string currMode, float value)
        {
            ioCmd = new CommClass.procCommands();

            // CHAN and LEV? are sent even in simulation; the LEV? reply is replaced below when
            // iInterfaceBus is 0.
            WelsaLix.globalVar.sIoStatus = ioCmd.WriteData(0, "CHAN " + module + "\n");

            string SetState = ioCmd.QueryData(0, "LEV?\n");

            string SetValue;

            // Removes every "A" and "B" to get the module index: "3A", "3B" and "3" all give 3;
            // any other leftover character makes int.Parse throw.
            int i = int.Parse(module.Replace("A","").Replace("B",""));

            // In simulation the level comes from the button flags: pressed gives "1" (high), not
            // pressed gives "0" (low). For dual modules the flag is chosen by iChannelSelected,
            // while the storage below is chosen by the suffix in module.
            if (WelsaLix.globalVar.iInterfaceBus == 0)
            {
                if (WelsaLix.globalVar.iDisplayModule[i] == 1)
                {
                    if (WelsaLix.globalVar.bLVLIsButtonPressed[i])
                        SetState = "1";
                    else
                        SetState = "0";
                }
                else
                {
                    if (WelsaLix.globalVar.iChannelSelected[i] == 1)
                    {
                        if (WelsaLix.globalVar.bLVLIsButtonPressedA[i])
                            SetState = "1";
                        else
                            SetState = "0";

                    }
                    else
                    {
                        if (WelsaLix.globalVar.bLVLIsButtonPressedB[i])
                            SetState = "1";
                        else
                            SetState = "0";
                    }
                }
            }

            // Negative values are raised to zero before any write, so -1.5 is sent and stored as
            // 0.
            if (value < 0)
            {
                value = 0f;
            }

            // SetState "0" selects the LOW setting; any other string, such as "1" or an unexpected
            // bus reply, selects HIGH.
            if (currMode == "CC")
            {
                if (SetState == "0")
                {
                    // value is joined into the command with float.ToString under the current
                    // culture, so 2.5 under a comma-decimal culture is sent as "CURR:LOW 2,5".
                    SetValue = ioCmd.WriteData(0, "CURR:LOW " + value + "\n");

                    if (WelsaLix.globalVar.iInterfaceBus == 0)
                    {
                        if (WelsaLix.globalVar.iDisplayModule[i] == 1)
                        {
                            // Stored as text, then capped at dCurrMaxLimit, then held no higher
                            // than the high level. Example: value 5, limit 4, high "3" gives "5",
                            // then "4", then a warning and "3".
                            WelsaLix.globalVar.sSimCCSetCurrLr[i] = value.ToString();

                            // double.Parse uses the current culture, matching the value.ToString()
                            // just above; it throws if the stored high or limit text cannot be
                            // parsed.
                            if (double.Parse(WelsaLix.globalVar.sSimCCSetCurrLr[i]) > WelsaLix.globalVar.dCurrMaxLimit[i])
                                WelsaLix.globalVar.sSimCCSetCurrLr[i] = WelsaLix.globalVar.dCurrMaxLimit[i].ToString();

                            if (double.Parse(WelsaLix.globalVar.sSimCCSetCurrLr[i]) > double.Parse(WelsaLix.globalVar.sSimCCSetCurrHr[i]))
                            {
                                System.Windows.MessageBox.Show("Entry has a higher value than HIGH LEVEL setting", "Entry Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);

                                WelsaLix.globalVar.sSimCCSetCurrLr[i] = WelsaLix.globalVar.sSimCCSetCurrHr[i];
                            }
                        }
                        else
                        {
                            // j > 0 only when "A" follows the first character, e.g. "2A" gives 1;
                            // "2B" or "2" gives -1, so any module without an "A" writes to the B
                            // arrays.
                            int j = module.IndexOf("A");

                            if (j > 0)
                            {
                                WelsaLix.globalVar.sSimCCSetCurrLrA[i] = value.ToString();

                                if (double.Parse(WelsaLix.globalVar.sSimCCSetCurrLrA[i]) > WelsaLix.globalVar.dCurrMaxLimitA[i])
                                    WelsaLix.globalVar.sSimCCSetCurrLrA[i] = WelsaLix.globalVar.dCurrMaxLimitA[i].ToString();

                                if (double.Parse(WelsaLix.globalVar.sSimCCSetCurrLrA[i]) > double.Parse(WelsaLix.globalVar.sSimCCSetCurrHrA[i]))
                                {
                                    System.Windows.MessageBox.Show("Entry has a higher value than HIGH LEVEL setting", "Entry Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);

                                    WelsaLix.globalVar.sSimCCSetCurrLrA[i] = WelsaLix.globalVar.sSimCCSetCurrHrA[i];
                                }
                            }
                            else
                            {
                                WelsaLix.globalVar.sSimCCSetCurrLrB[i] = value.ToString();

                                if (double.Parse(WelsaLix.globalVar.sSimCCSetCurrLrB[i]) > WelsaLix.globalVar.dCurrMaxLimitB[i])
                                    WelsaLix.globalVar.sSimCCSetCurrLrB[i] = WelsaLix.globalVar.dCurrMaxLimitB[i].ToString();

                                if (double.Parse(WelsaLix.globalVar.sSimCCSetCurrLrB[i]) > double.Parse(WelsaLix.globalVar.sSimCCSetCurrHrB[i]))
                                {
                                    System.Windows.MessageBox.Show("Entry has a higher value than HIGH LEVEL setting", "Entry Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);

                                    WelsaLix.globalVar.sSimCCSetCurrLrB[i] = WelsaLix.globalVar.sSimCCSetCurrHrB[i];
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The high level is only capped at the current limit; it is not compared with
                    // the low level, so it can end up below it.
                    SetValue = ioCmd.WriteData(0, "CURR:HIGH " + value + "\n");

                    if (WelsaLix.globalVar.iInterfaceBus == 0)
                    {
                        if (WelsaLix.globalVar.iDisplayModule[i] == 1)
                        {
                            WelsaLix.globalVar.sSimCCSetCurrHr[i] = value.ToString();

                            if (double.Parse(WelsaLix.globalVar.sSimCCSetCurrHr[i]) > WelsaLix.globalVar.dCurrMaxLimit[i])
                                WelsaLix.globalVar.sSimCCSetCurrHr[i] = WelsaLix.globalVar.dCurrMaxLimit[i].ToString();
                        }
                        else
                        {
                            int j = module.IndexOf("A");

                            if (j > 0)
                            {
                                WelsaLix.globalVar.sSimCCSetCurrHrA[i] = value.ToString();

                                if (double.Parse(WelsaLix.globalVar.sSimCCSetCurrHrA[i]) > WelsaLix.globalVar.dCurrMaxLimitA[i])
                                    WelsaLix.globalVar.sSimCCSetCurrHrA[i] = WelsaLix.globalVar.dCurrMaxLimitA[i].ToString();
                            }
                            else
                            {
                                WelsaLix.globalVar.sSimCCSetCurrHrB[i] = value.ToString();

                                if (double.Parse(WelsaLix.globalVar.sSimCCSetCurrHrB[i]) > WelsaLix.globalVar.dCurrMaxLimitB[i])
                                    WelsaLix.globalVar.sSimCCSetCurrHrB[i] = WelsaLix.globalVar.dCurrMaxLimitB[i].ToString();
                            }
                        }
                    }
                }
            }
            else if (currMode == "CR")
            {
                // Resistance mode has no maximum limit; only the low-not-above-high check applies.
                if (SetState == "0")
                {
                    // Same culture-dependent formatting of value as the current commands.
                    SetValue = ioCmd.WriteData(0, "RES:LOW " + value + "\n");

                    if (WelsaLix.globalVar.iInterfaceBus == 0)
                    {
                        if (WelsaLix.globalVar.iDisplayModule[i] == 1)
                        {
                            WelsaLix.globalVar.sSimCRSetOhmsLr[i] = value.ToString();

                            if (double.Parse(WelsaLix.globalVar.sSimCRSetOhmsLr[i]) > double.Parse(WelsaLix.globalVar.sSimCRSetOhmsHr[i]))
                            {
                                System.Windows.MessageBox.Show("Entry has a higher value than HIGH LEVEL setting", "Entry Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);

                                WelsaLix.globalVar.sSimCRSetOhmsLr[i] = WelsaLix.globalVar.sSimCRSetOhmsHr[i];
                            }
                        }
                        else
                        {
                            // Same suffix rule as in current mode: only an "A" after the first
                            // character chooses the A arrays.
                            int j = module.IndexOf("A");

                            if (j > 0)
                            {
                                WelsaLix.globalVar.sSimCRSetOhmsLrA[i] = value.ToString();

                                if (double.Parse(WelsaLix.globalVar.sSimCRSetOhmsLrA[i]) > double.Parse(WelsaLix.globalVar.sSimCRSetOhmsHrA[i]))
                                {
                                    System.Windows.MessageBox.Show("Entry has a higher value than HIGH LEVEL setting", "Entry Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);

                                    WelsaLix.globalVar.sSimCRSetOhmsLrA[i] = WelsaLix.globalVar.sSimCRSetOhmsHrA[i];
                                }
                            }
                            else
                            {
                                WelsaLix.globalVar.sSimCRSetOhmsLrB[i] = value.ToString();

                                if (double.Parse(WelsaLix.globalVar.sSimCRSetOhmsLrB[i]) > double.Parse(WelsaLix.globalVar.sSimCRSetOhmsHrB[i]))
                                {
                                    System.Windows.MessageBox.Show("Entry has a higher value than HIGH LEVEL setting", "Entry Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);

                                    WelsaLix.globalVar.sSimCRSetOhmsLrB[i] = WelsaLix.globalVar.sSimCRSetOhmsHrB[i];
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The high resistance is stored in simulation with no limit or ordering check.
                    SetValue = ioCmd.WriteData(0, "RES:HIGH " + value + "\n");

                    if (WelsaLix.globalVar.iInterfaceBus == 0)
                    {
                        if (WelsaLix.globalVar.iDisplayModule[i] == 1)
                            WelsaLix.globalVar.sSimCRSetOhmsHr[i] = value.ToString();
                        else
                        {
                            int j = module.IndexOf("A");

                            if (j > 0)
                                WelsaLix.globalVar.sSimCRSetOhmsHrA[i] = value.ToString();
                            else
                                WelsaLix.globalVar.sSimCRSetOhmsHrB[i] = value.ToString();
                        }
                    }
                }
            }
            else if (currMode == "CV")
            {
                // Voltage mode matches resistance mode: no maximum limit, and only the low level
                // is checked against the high level.
                if (SetState == "0")
                {
                    SetValue = ioCmd.WriteData(0, "VOLT:LOW " + value + "\n");

                    if (WelsaLix.globalVar.iInterfaceBus == 0)
                    {
                        if (WelsaLix.globalVar.iDisplayModule[i] == 1)
                        {
                            WelsaLix.globalVar.sSimCVSetVoltLr[i] = value.ToString();

                            if (double.Parse(WelsaLix.globalVar.sSimCVSetVoltLr[i]) > double.Parse(WelsaLix.globalVar.sSimCVSetVoltHr[i]))
                            {
                                System.Windows.MessageBox.Show("Entry has a higher value than HIGH LEVEL setting", "Entry Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);

                                WelsaLix.globalVar.sSimCVSetVoltLr[i] = WelsaLix.globalVar.sSimCVSetVoltHr[i];
                            }
                        }
                        else
                        {
                            int j = module.IndexOf("A");

                            if (j > 0)
                            {
                                WelsaLix.globalVar.sSimCVSetVoltLrA[i] = value.ToString();

                                if (double.Parse(WelsaLix.globalVar.sSimCVSetVoltLrA[i]) > double.Parse(WelsaLix.globalVar.sSimCVSetVoltHrA[i]))
                                {
                                    System.Windows.MessageBox.Show("Entry has a higher value than HIGH LEVEL setting", "Entry Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);

                                    WelsaLix.globalVar.sSimCVSetVoltLrA[i] = WelsaLix.globalVar.sSimCVSetVoltHrA[i];
                                }
                            }
                            else
                            {
                                WelsaLix.globalVar.sSimCVSetVoltLrB[i] = value.ToString();

                                if (double.Parse(WelsaLix.globalVar.sSimCVSetVoltLrB[i]) > double.Parse(WelsaLix.globalVar.sSimCVSetVoltHrB[i]))
                                {
                                    System.Windows.MessageBox.Show("Entry has a higher value than HIGH LEVEL setting", "Entry Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);

                                    WelsaLix.globalVar.sSimCVSetVoltLrB[i] = WelsaLix.globalVar.sSimCVSetVoltHrB[i];
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The high voltage is stored without any check.
                    SetValue = ioCmd.WriteData(0, "VOLT:HIGH " + value + "\n");

                    if (WelsaLix.globalVar.iInterfaceBus == 0)
                    {
                        if (WelsaLix.globalVar.iDisplayModule[i] == 1)
                            WelsaLix.globalVar.sSimCVSetVoltHr[i] = value.ToString();
                        else
                        {
                            int j = module.IndexOf("A");

                            if (j > 0)
                                WelsaLix.globalVar.sSimCVSetVoltHrA[i] = value.ToString();
                            else
                                WelsaLix.globalVar.sSimCVSetVoltHrB[i] = value.ToString();
                        }
                    }
                }
            }
            else if (currMode == "CP")
            {
                // Power mode uses the "CP:LOW" and "CP:HIGH" commands and the same checks as
                // voltage and resistance mode.
                if (SetState == "0")
                {
                    SetValue = ioCmd.WriteData(0, "CP:LOW " + value + "\n");

                    if (WelsaLix.globalVar.iInterfaceBus == 0)
                    {
                        if (WelsaLix.globalVar.iDisplayModule[i] == 1)
                        {
                            WelsaLix.globalVar.sSimCPSetPowerLr[i] = value.ToString();

                            if (double.Parse(WelsaLix.globalVar.sSimCPSetPowerLr[i]) > double.Parse(WelsaLix.globalVar.sSimCPSetPowerHr[i]))
                            {
                                System.Windows.MessageBox.Show("Entry has a higher value than HIGH LEVEL setting", "Entry Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);

                                WelsaLix.globalVar.sSimCPSetPowerLr[i] = WelsaLix.globalVar.sSimCPSetPowerHr[i];
                            }
                        }
                        else
                        {
                            int j = module.IndexOf("A");

                            if (j > 0)
                            {
                                WelsaLix.globalVar.sSimCPSetPowerLrA[i] = value.ToString();

                                if (double.Parse(WelsaLix.globalVar.sSimCPSetPowerLrA[i]) > double.Parse(WelsaLix.globalVar.sSimCPSetPowerHrA[i]))
                                {
                                    System.Windows.MessageBox.Show("Entry has a higher value than HIGH LEVEL setting", "Entry Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);

                                    WelsaLix.globalVar.sSimCPSetPowerLrA[i] = WelsaLix.globalVar.sSimCPSetPowerHrA[i];
                                }
                            }
                            else
                            {
                                WelsaLix.globalVar.sSimCPSetPowerLrB[i] = value.ToString();

                                if (double.Parse(WelsaLix.globalVar.sSimCPSetPowerLrB[i]) > double.Parse(WelsaLix.globalVar.sSimCPSetPowerHrB[i]))
                                {
                                    System.Windows.MessageBox.Show("Entry has a higher value than HIGH LEVEL setting", "Entry Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);

                                    WelsaLix.globalVar.sSimCPSetPowerLrB[i] = WelsaLix.globalVar.sSimCPSetPowerHrB[i];
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The high power is stored without any check.
                    SetValue = ioCmd.WriteData(0, "CP:HIGH " + value + "\n");

                    if (WelsaLix.globalVar.iInterfaceBus == 0)
                    {
                        if (WelsaLix.globalVar.iDisplayModule[i] == 1)
                            WelsaLix.globalVar.sSimCPSetPowerHr[i] = value.ToString();
                        else
                        {
                            int j = module.IndexOf("A");

                            if (j > 0)
                                WelsaLix.globalVar.sSimCPSetPowerHrA[i] = value.ToString();
                            else
                                WelsaLix.globalVar.sSimCPSetPowerHrB[i] = value.ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses the text with the current thread culture and prints it with en-US, so under de-DE
        /// "1,5" becomes "1.5". NumberStyles.Float does not allow group separators, so under en-US
        /// "1,5" fails to parse and "0" is returned.
        /// </summary>
        public string ConvertCommaToDecimal(string CommaNumber)
        {
            double dValue;
            // Only the culture name is taken; a new CultureInfo is built from it.
            string sysCulture = System.Threading.Thread.CurrentThread.CurrentCulture.Name;

            System.Globalization.CultureInfo ciCurr = new System.Globalization.CultureInfo(sysCulture);

            System.Globalization.CultureInfo ciNew = new System.Globalization.CultureInfo("en-US");

            // The TryParse result is not checked; on failure dValue is 0 and the method returns
            // "0".
            double.TryParse(CommaNumber, System.Globalization.NumberStyles.Float, ciCurr, out dValue);

            return dValue.ToString(ciNew);
        }

        /// <summary>
        /// Returns the setting for module and currMode as formatted text. "LED" yields "1" put
        /// through the same formatting, and any unknown mode yields "". The level and suffix rules
        /// mirror SetCurrentState, so a value read back comes from the array that SetCurrentState
        /// wrote.
        /// </summary>
        public string GetCurrentState(string module, string currMode)
        {
            // Starting empty lets unknown modes skip the parse and format step at the end.
            string SetValue = "";
            string SetState;
            string sNumFormat;
            double dValue = 0;

            // Fresh instances each call; dmCmd supplies the number format for the result.
            ioCmd = new CommClass.procCommands();

            dmCmd = new DisplayClass.displayMethods();

            // Same index rule as SetCurrentState: "4A" and "4" both give 4.
            int i = int.Parse(module.Replace("A","").Replace("B",""));

            // Unlike SetCurrentState, CHAN and LEV? are sent only when a bus is active; in
            // simulation the level comes from the button flags alone.
            if (WelsaLix.globalVar.iInterfaceBus > 0)
            {
                WelsaLix.globalVar.sIoStatus = ioCmd.WriteData(0, "CHAN " + module + "\n");

                SetState = ioCmd.QueryData(0, "LEV?\n");
            }
            else
            {
                // For dual modules iChannelSelected picks the A or B flag, independent of the
                // suffix in module.
                if (WelsaLix.globalVar.iDisplayModule[i] == 1)
                    SetState = WelsaLix.globalVar.bLVLIsButtonPressed[i] ? "1" : "0";
                else
                {
                    if (WelsaLix.globalVar.iChannelSelected[i] == 1)
                        SetState = WelsaLix.globalVar.bLVLIsButtonPressedA[i] ? "1" : "0";
                    else
                        SetState = WelsaLix.globalVar.bLVLIsButtonPressedB[i] ? "1" : "0";
                }
            }

            if (currMode == "CC")
            {
                if (SetState == "0")
                {
                    // The query is sent in every case; in simulation its reply is replaced by the
                    // stored string below.
                    SetValue = ioCmd.QueryData(0, "CURR:LOW?\n");

                    if (WelsaLix.globalVar.iInterfaceBus == 0)
                    {
                        if (WelsaLix.globalVar.iDisplayModule[i] == 1)
                            SetValue =  WelsaLix.globalVar.sSimCCSetCurrLr[i];
                        else
                        {
                            // Only an "A" after the first character reads the A arrays; anything
                            // else reads B.
                            int j = module.IndexOf("A");

                            if (j > 0)
                                SetValue = WelsaLix.globalVar.sSimCCSetCurrLrA[i];
                            else
                                SetValue = WelsaLix.globalVar.sSimCCSetCurrLrB[i];
                        }
                    }
                }
                else
                {
                    SetValue = ioCmd.QueryData(0, "CURR:HIGH?\n");

                    if (WelsaLix.globalVar.iInterfaceBus == 0)
                    {
                        if (WelsaLix.globalVar.iDisplayModule[i] == 1)
                            SetValue = WelsaLix.globalVar.sSimCCSetCurrHr[i];
                        else
                        {
                            int j = module.IndexOf("A");

                            if (j > 0)
                                SetValue = WelsaLix.globalVar.sSimCCSetCurrHrA[i];
                            else
                                SetValue = WelsaLix.globalVar.sSimCCSetCurrHrB[i];
                        }
                    }
                }
            }
            else if (currMode == "CR")
            {
                if (SetState == "0")
                {
                    // Resistance readback follows the same pattern: query first, then replace it
                    // with the simulation string when iInterfaceBus is 0.
                    SetValue = ioCmd.QueryData(0, "RES:LOW?\n");

                    if (WelsaLix.globalVar.iInterfaceBus == 0)
                    {
                        if (WelsaLix.globalVar.iDisplayModule[i] == 1)
                            SetValue = WelsaLix.globalVar.sSimCRSetOhmsLr[i];
                        else
                        {
                            int j = module.IndexOf("A");

                            if (j > 0)
                                SetValue = WelsaLix.globalVar.sSimCRSetOhmsLrA[i];
                            else
                                SetValue = WelsaLix.globalVar.sSimCRSetOhmsLrB[i];
                        }
                    }
                }
                else
                {
                    SetValue = ioCmd.QueryData(0, "RES:HIGH?\n");

                    if (WelsaLix.globalVar.iInterfaceBus == 0)
                    {
                        if (WelsaLix.globalVar.iDisplayModule[i] == 1)
                            SetValue = WelsaLix.globalVar.sSimCRSetOhmsHr[i];
                        else
                        {
                            int j = module.IndexOf("A");

                            if (j > 0)
                                SetValue = WelsaLix.globalVar.sSimCRSetOhmsHrA[i];
                            else
                                SetValue = WelsaLix.globalVar.sSimCRSetOhmsHrB[i];
                        }
                    }
                }
            }
            else if (currMode == "CV")
            {
                if (SetState == "0")
                {
                    // Voltage readback follows the same pattern as current and resistance.
                    SetValue = ioCmd.QueryData(0, "VOLT:LOW?\n");

                    if (WelsaLix.globalVar.iInterfaceBus == 0)
                    {
                        if (WelsaLix.globalVar.iDisplayModule[i] == 1)
                            SetValue = WelsaLix.globalVar.sSimCVSetVoltLr[i];
                        else
                        {
                            int j = module.IndexOf("A");

                            if (j > 0)
                                SetValue = WelsaLix.globalVar.sSimCVSetVoltLrA[i];
                            else
                                SetValue = WelsaLix.globalVar.sSimCVSetVoltLrB[i];
                        }
                    }
                }
                else
                {
                    SetValue = ioCmd.QueryData(0, "VOLT:HIGH?\n");

                    if (WelsaLix.globalVar.iInterfaceBus == 0)
                    {
                        if (WelsaLix.globalVar.iDisplayModule[i] == 1)
                            SetValue = WelsaLix.globalVar.sSimCVSetVoltHr[i];
                        else
                        {
                            int j = module.IndexOf("A");

                            if (j > 0)
                                SetValue = WelsaLix.globalVar.sSimCVSetVoltHrA[i];
                            else
                                SetValue = WelsaLix.globalVar.sSimCVSetVoltHrB[i];
                        }
                    }
                }
            }
            else if (currMode == "CP")
            {
                if (SetState == "0")
                {
                    // Power readback uses "CP:LOW?" and "CP:HIGH?" with the same simulation
                    // substitution.
                    SetValue = ioCmd.QueryData(0, "CP:LOW?\n");

                    if (WelsaLix.globalVar.iInterfaceBus == 0)
                    {
                        if (WelsaLix.globalVar.iDisplayModule[i] == 1)
                            SetValue = WelsaLix.globalVar.sSimCPSetPowerLr[i];
                        else
                        {
                            int j = module.IndexOf("A");

                            if (j > 0)
                                SetValue = WelsaLix.globalVar.sSimCPSetPowerLrA[i];
                            else
                                SetValue = WelsaLix.globalVar.sSimCPSetPowerLrB[i];
                        }
                    }
                }
                else
                {
                    SetValue = ioCmd.QueryData(0, "CP:HIGH?\n");

                    if (WelsaLix.globalVar.iInterfaceBus == 0)
                    {
                        if (WelsaLix.globalVar.iDisplayModule[i] == 1)
                            SetValue = WelsaLix.globalVar.sSimCPSetPowerHr[i];
                        else
                        {
                            int j = module.IndexOf("A");

                            if (j > 0)
                                SetValue = WelsaLix.globalVar.sSimCPSetPowerHrA[i];
                            else
                                SetValue = WelsaLix.globalVar.sSimCPSetPowerHrB[i];
                        }
                    }
                }
            }
            else if (currMode == "LED")
                SetValue = "1";


            // Normalises, then reformats. A comma triggers ConvertCommaToDecimal, and the result
            // is parsed with invariant rules allowing only digits and a decimal point. Example:
            // "2,50" under de-DE becomes "2.5", parses to 2.5, and is printed with sNumFormat. A
            // leading sign, an exponent or other characters make double.Parse throw.
            if (SetValue != "")
            {
                if (SetValue.IndexOf(",") > -1)
                    SetValue = ConvertCommaToDecimal(SetValue);

                // The format string is chosen from the normalised text, after any comma has been
                // converted.
                dmCmd.QueryNumberFormat(SetValue, out sNumFormat);

                dValue = double.Parse(SetValue, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.NumberFormatInfo.InvariantInfo);

                // ToString with a format and no culture uses the current culture, so the returned
                // text can contain a comma decimal again.
                SetValue = dValue.ToString(sNumFormat);

            }

            // Returns "" only for modes other than CC, CR, CV, CP and LED; otherwise it returns
            // the reformatted value.
            return SetValue;
        }
    }
}
