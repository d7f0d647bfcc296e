// Stand-in for the maker's Ethernet module locator Etm.exe, which Locate... starts. It asks the DC load
// stand-in on 127.0.0.1 (port 5025, or the port given as argument) for *IDN? and says what it found.
using System;
using System.IO;
using System.Net.Sockets;

namespace Etm
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5025;
            try
            {
                using (TcpClient client = new TcpClient("127.0.0.1", port))
                {
                    StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                    writer.Write("*IDN?\n");
                    Console.WriteLine("Found 127.0.0.1, port " + port + ": " + new StreamReader(client.GetStream()).ReadLine());
                }
            }
            catch (SocketException)
            {
                Console.WriteLine("No DC load found on 127.0.0.1, port " + port + ".");
            }
            Console.WriteLine("Press Enter to close.");
            Console.ReadLine();
        }
    }
}
