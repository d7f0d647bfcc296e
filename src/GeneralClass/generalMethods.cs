/*
 * Checks whether a text file contains a given line by reading it line by line, and reports read
 * errors in a message box.
 */
using System;
using System.IO;
using System.Windows;

namespace GeneralClass
{
    class generalMethods
    {
        public bool ReadFileContent(string filePath, string searchContent)
        {
            FileStream aFile = null;
            StreamReader sr = null;
          

            try
            {
                aFile = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                sr = new StreamReader(aFile);
                string strLine;

                while (true)
                {
                    strLine = sr.ReadLine();

                    // This is an exact, case-sensitive comparison of whole lines. Because it is
                    // checked before the end-of-file test, a null searchContent returns true once
                    // the file ends.
                    if (strLine == searchContent)
                    {
                        return true;
                    }
                    else if (strLine == null)
                    {
                        return false;
                    }
                }
            }
            catch (Exception aE)
            {
                // A missing or unreadable file also returns false, so callers cannot tell that
                // case from "line not found".
                MessageBox.Show(aE.Message, "Reading File Error", MessageBoxButton.OK, 
                    MessageBoxImage.Exclamation);
                return false;
            }
            finally
            { 
                // The reader is closed first, then the stream, on every return path.
                if (sr!=null) sr.Close();
                if (aFile!=null) aFile.Close();
            }
        }
    }
}
