/*
 * Stores and reads string settings in the current user's registry under a fixed application path
 * with one subkey per section. getRegResolution uses GetSetting to load the four per-channel
 * resolution values (CC, CR, CV, CP) into the globalVar arrays, picking value names by module
 * layout and channel.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using WelsaLix;

namespace RegClass
{
    public class registryCall
    {
        /// <summary>
        /// Returns the section name unchanged, so the section becomes the last path segment as
        /// given.
        /// </summary>
        private static string FormRegKey(string sSect)
        {
            return sSect;
        }

        // Write registry
        public static void SaveSetting(string Section, string Key, string Setting)
        {
            string sREGPath = FormRegKey(Section);
            RegistryKey rKey = Registry.CurrentUser;
            // Opens the key under HKEY_CURRENT_USER\Software, or creates it if it is missing, and
            // the key is writable.
            RegistryKey rKeyRes = rKey.CreateSubKey("Software\\" +
                    "Adaptive Power Systems\\" +
                    "APSDCLoadGui\\" +
                    sREGPath);

            if (rKeyRes == null) return;

            try
            {
                // Stored as a registry string value. A SetValue failure is swallowed, so the
                // caller gets no signal.
                rKeyRes.SetValue(Key, Setting);
            }
            catch
            {
                return;
            }
            finally
            {
                rKeyRes.Close();
            }
        }

        /// <summary>
        /// Registry reader function
        /// </summary>
        /// <param name="Section"> Section Path</param>
        /// <param name="Key">Section key</param>
        /// <param name="Default">Value return if null</param>
        /// <returns>Read Value</returns>
        public static string GetSetting(string Section, string Key, string Default)
        {
            // A null default becomes "", so a missing value yields "" rather than null.
            if (Default == null) Default = "";

            string sREGPath = FormRegKey(Section);
            RegistryKey rKey = Registry.CurrentUser;
            // Because this also uses CreateSubKey, reading a setting creates the section key if it
            // does not exist.
            RegistryKey rKeyRes = rKey.CreateSubKey("Software\\" +
                    "Adaptive Power Systems\\" +
                    "APSDCLoadGui\\" +
                    sREGPath);


            if (rKeyRes != null)
            {
                // GetValue returns Default when the value name is absent.
                object o = rKeyRes.GetValue(Key, Default);
                rKeyRes.Close();
                if (o == null) return null;
                // A value of another kind, such as a DWORD, yields null rather than Default.
                if (!(o is string)) return null;
                return (string)o;
            }

            // Reached only when the key could not be opened or created.
            return Default;
        }


        /// <summary>
        /// Loads the CC, CR, CV and CP resolutions for one channel into globalVar arrays indexed by
        /// the DUT number parsed from queryChan.
        /// </summary>
        public void getRegResolution(string queryChan)
        {
            //Get the DUT number based on the Query Chan
            int iDutNum = int.Parse(queryChan.Replace("A", "").Replace("B", ""));

            //Read all registry 
            string sReg;
            // Example: queryChan "2B" strips to DUT 2 and reads from the section
            // "ModuleResolution2B".
            sReg = "ModuleResolution" + queryChan;
            // A single module uses plain value names such as "dCCresolution2B". A dual module
            // inserts A or B, as in "dCCresolutionA2B", and that letter comes from
            // iChannelSelected, not from queryChan.
            if(globalVar.iDisplayModule[iDutNum] == 1)          //If the GUI is only for single module
            {
                string regName = "dCCresolution" + queryChan;
                // Registry defaults used when a value is missing: 0.100 for CC, 100 for CR, 5.00
                // for CV and 10.0 for CP.
                string dCurrRes = registryCall.GetSetting(sReg, regName, "0.100");
                // Invariant culture means the stored text must use a dot as the decimal separator,
                // whatever the machine's locale.
                globalVar.dCCresolution[iDutNum] = double.Parse(dCurrRes, CultureInfo.InvariantCulture);

                regName = "dCRresolution" + queryChan;
                string dResistRes = registryCall.GetSetting(sReg, regName, "100");
                globalVar.dCRresolution[iDutNum] = double.Parse(dResistRes, CultureInfo.InvariantCulture);

                regName = "dCVresolution" + queryChan;
                string dVoltRes = registryCall.GetSetting(sReg, regName, "5.00");
                globalVar.dCVresolution[iDutNum] = double.Parse(dVoltRes, CultureInfo.InvariantCulture);

                regName = "dCPresolution" + queryChan;
                string dPowRes = registryCall.GetSetting(sReg, regName, "10.0");
                globalVar.dCPresolution[iDutNum] = double.Parse(dPowRes, CultureInfo.InvariantCulture);
            }
            else
            {
                // An iChannelSelected of 1 selects the A names; any other value falls through to
                // the B names.
                if (globalVar.iChannelSelected[iDutNum] == 1)           //If the Gui is for Dual A module
                {
                    string regName = "dCCresolutionA" + queryChan;
                    string dCurrRes = registryCall.GetSetting(sReg, regName, "0.100");
                    globalVar.dCCresolution[iDutNum] = double.Parse(dCurrRes, CultureInfo.InvariantCulture);

                    regName = "dCRresolutionA" + queryChan;
                    string dResistRes = registryCall.GetSetting(sReg, regName, "100");
                    globalVar.dCRresolution[iDutNum] = double.Parse(dResistRes, CultureInfo.InvariantCulture);

                    regName = "dCVresolutionA" + queryChan;
                    string dVoltRes = registryCall.GetSetting(sReg, regName, "5.00");
                    globalVar.dCVresolution[iDutNum] = double.Parse(dVoltRes, CultureInfo.InvariantCulture);

                    regName = "dCPresolutionA" + queryChan;
                    string dPowRes = registryCall.GetSetting(sReg, regName, "10.0");
                    globalVar.dCPresolution[iDutNum] = double.Parse(dPowRes, CultureInfo.InvariantCulture);
                }
                else                        //Gui is for Dual Module B;
                {
                    string regName = "dCCresolutionB" + queryChan;
                    string dCurrRes = registryCall.GetSetting(sReg, regName, "0.100");
                    globalVar.dCCresolution[iDutNum] = double.Parse(dCurrRes, CultureInfo.InvariantCulture);

                    regName = "dCRresolutionB" + queryChan;
                    string dResistRes = registryCall.GetSetting(sReg, regName, "100");
                    globalVar.dCRresolution[iDutNum] = double.Parse(dResistRes, CultureInfo.InvariantCulture);

                    regName = "dCVresolutionB" + queryChan;
                    string dVoltRes = registryCall.GetSetting(sReg, regName, "5.00");
                    globalVar.dCVresolution[iDutNum] = double.Parse(dVoltRes, CultureInfo.InvariantCulture);
                    
                    regName = "dCPresolutionB" + queryChan;
                    string dPowRes = registryCall.GetSetting(sReg, regName, "10.0");
                    globalVar.dCPresolution[iDutNum] = double.Parse(dPowRes, CultureInfo.InvariantCulture);
                }
            }
        }
    }
}
