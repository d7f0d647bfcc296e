// Stand-in for the maker's licence tool CheckSoftwareLicense.exe, which MainWindow starts before it connects to
// an instrument. It always refuses: each run writes checklicense.dat beside it with a new random key, so no
// registration code kept in License.dat matches it.
using System;
using System.IO;

namespace CheckSoftwareLicense
{
    public static class Program
    {
        public static void Main()
        {
            File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "checklicense.dat", Guid.NewGuid().ToString("N") + Environment.NewLine);
        }
    }
}
