/*
 * Helpers for showing readings: a unit symbol for a mode name, a channel number and module suffix
 * parsed from the end of a name, and a numeric format string with five digits in total.
 */
using System;

namespace DisplayClass
{
    class displayMethods
    {
        public string GetModeUnit (string currMode)
        {
            // Any mode other than CC, CR, CV, CP or LED yields an empty unit.
            string sUnit = "";

            if (currMode == "CC")
                sUnit = "A";
            else if (currMode == "CR")
                sUnit = "Ω";
            else if (currMode == "CV")
                sUnit = "V";
            else if ((currMode == "CP") || (currMode == "LED"))
                sUnit = "W";
            return sUnit;
        }

        public void QueryChannel(string name, out int channel, out string module)
        {
            module = name;
            channel = 1;
            try
            {
                int iA = (module.IndexOf("A"));
                int iB = (module.IndexOf("B"));

                // Only an A or B after the first character counts; for "CH2A" the last two
                // characters "2A" are kept as module and parse to channel 2, while "CH3" takes
                // just "3". If parsing fails, channel stays 1 and module keeps the suffix.
                if (iA > 0)
                {
                    module = module.Substring(module.Length - 2);
                    channel = int.Parse(module.Replace("A", ""));
                }
                else if (iB > 0)
                {
                    module = module.Substring(module.Length - 2);
                    channel = int.Parse(module.Replace("B", ""));
                }
                else
                {
                    module = module.Substring(module.Length - 1);
                    channel = int.Parse(module);
                }
            }
            catch (Exception e1)
            {
                System.Windows.MessageBox.Show(e1.Message);
            }
        }

        public void QueryNumberFormat (string input, out string digitFormat)
        {
            digitFormat = "0.0000";

            try
            {
                string[] newWord;

                // The part after the first "-" is used, so "-3.2" is measured as "3.2".
                if (input.IndexOf("-") > -1)
                    newWord = input.Split('-')[1].Split('.');
                else
                    newWord = input.Split('.');

                // The number of integer digits picks the format: "12.345" gives "00.000"; six or
                // more digits keep "0.0000".
                if (newWord[0].Length == 1)
                    digitFormat = "0.0000";
                else if (newWord[0].Length == 2)
                    digitFormat = "00.000";
                else if (newWord[0].Length == 3)
                    digitFormat = "000.00";
                else if (newWord[0].Length == 4)
                    digitFormat = "0000.0";
                else if (newWord[0].Length == 5)
                    digitFormat = "00000";
            }
            catch (Exception e1)
            {
                System.Windows.MessageBox.Show(e1.Message);
            }
        }
    }
}
