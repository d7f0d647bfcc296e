// Stand-in for the maker's tool GenerateSLCode.exe, which Help > Register starts: it writes slcode.dat beside it
// with this PC's unique code, "SL" and a code derived from the machine name.
using System;
using System.IO;

namespace GenerateSLCode
{
    public static class Program
    {
        public static void Main()
        {
            uint hash = 2166136261;
            foreach (char c in Environment.MachineName.ToUpperInvariant())
                hash = (hash ^ c) * 16777619;
            File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "slcode.dat", "SL" + hash.ToString("X8") + Environment.NewLine);
        }
    }
}
