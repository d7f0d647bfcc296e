// Stand-in for NationalInstruments.NI4882.Device (NI-488.2, not served by any package registry).
// It replaces a GPIB board: the GPIB traffic is carried over TCP to the DC load stand-in on 127.0.0.1,
// at the port named by the environment variable WELSALIX_GPIB_PORT (default 5025, the DC load stand-in).
// Only the members that CommClass.procCommands calls are here.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace NationalInstruments.NI4882
{
    public class Device : IDisposable
    {
        public const int DefaultPort = 5025;

        private readonly TcpClient client;
        private readonly StreamReader reader;
        private readonly NetworkStream stream;

        public Device(int boardNumber, byte primaryAddress, byte secondaryAddress)
        {
            string sPort = Environment.GetEnvironmentVariable("WELSALIX_GPIB_PORT");
            client = new TcpClient("127.0.0.1", string.IsNullOrEmpty(sPort) ? DefaultPort : int.Parse(sPort));
            stream = client.GetStream();
            reader = new StreamReader(stream, Encoding.ASCII);
        }

        public void Write(string data)
        {
            if (!data.EndsWith("\n")) data += "\n";
            byte[] bytes = Encoding.ASCII.GetBytes(data);
            stream.Write(bytes, 0, bytes.Length);
        }

        public string ReadString()
        {
            return reader.ReadLine() + "\n";
        }

        public void GoToLocal()
        {
        }

        public void Dispose()
        {
            client.Close();
        }
    }
}
