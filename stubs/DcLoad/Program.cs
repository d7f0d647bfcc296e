// Stand-in for the GARMENIX DC electronic load (the instrument itself), for the LAN, GPIB and RS232
// interfaces of WelsaLix. It keeps what it is told and answers what it is asked; it simulates no load.
//
//   DcLoad.exe [--port N] [--serial NAME [--baud N]] MODEL [MODEL ...]
//
// It listens on 127.0.0.1 (port 5025 unless --port is given; the GPIB stand-in connects there too) and, with
// --serial, on that serial port. The models (names from MainWindow's list, e.g. 41D3024 42D5006) fill
// modules 1, 2, ... Per channel ("1", "1A", "1B", selected with CHAN) it keeps every "HEADER value" it is
// sent and answers "HEADER?" with it, or 0; ON/HIGH are kept as 1, OFF/LOW as 0 and CC, CR, CV, CP, LED as
// 0..4. "CHAN n" on a dual module (model 42...) selects that module's last channel A or B (A at first).
// *IDN? gives the module count as 44M01, 44M02 or 44M04, Name? the selected module's model, CHAN? the
// selected channel, ERR? and measurements 0.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DcLoad
{
    public static class Program
    {
        private static readonly Dictionary<string, string> settings = new Dictionary<string, string>();
        private static readonly List<string> models = new List<string>();
        private static readonly Dictionary<int, string> sides = new Dictionary<int, string>();
        private static readonly string[] modes = { "CC", "CR", "CV", "CP", "LED" };

        public static void Main(string[] args)
        {
            int port = 5025, baud = 9600;
            string serialName = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[++i]);
                else if (args[i] == "--serial") serialName = args[++i];
                else if (args[i] == "--baud") baud = int.Parse(args[++i]);
                else models.Add(args[i]);
            }

            if (serialName != null)
            {
                SerialPort serial = new SerialPort(serialName, baud);
                serial.Open();
                new Thread(() => Serve(serial.BaseStream)) { IsBackground = true }.Start();
            }

            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("DC load stand-in with " + models.Count + " module(s) on 127.0.0.1:" + port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => { using (client) Serve(client.GetStream()); }) { IsBackground = true }.Start();
            }
        }

        // one connection: a command a line, an answer a line for each query
        private static void Serve(Stream stream)
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string channel = "1";
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string answer = Execute(line.Trim(), ref channel);
                    if (answer == null) continue;
                    byte[] bytes = Encoding.ASCII.GetBytes(answer + "\n");
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (IOException)
            {
            }
        }

        private static string Execute(string command, ref string channel)
        {
            if (command == "") return null;
            int space = command.IndexOf(' ');
            string header = (space < 0 ? command : command.Substring(0, space)).ToUpperInvariant();
            string value = space < 0 ? "" : command.Substring(space + 1).Trim();

            if (!header.EndsWith("?"))
            {
                if (header == "CHAN") channel = Channel(value.ToUpperInvariant());
                else if (value != "") lock (settings) settings[channel + " " + header] = Stored(value);
                return null;
            }

            switch (header)
            {
                case "*IDN?":
                    return "GARMENIX,44M0" + (models.Count > 2 ? 4 : Math.Max(1, models.Count)) + ":0,1.0";
                case "NAME?":
                    int module = int.Parse(channel.Substring(0, 1));
                    return module <= models.Count ? models[module - 1] : "NULL";
                case "CHAN?":
                    return channel;
                case "ERR?":
                    return "0";
            }
            if (header.StartsWith("MEAS")) return "0";

            string stored;
            lock (settings)
                return settings.TryGetValue(channel + " " + header.TrimEnd('?'), out stored) ? stored : "0";
        }

        // a dual module keeps its last channel A or B when only its number is sent
        private static string Channel(string chan)
        {
            int module = int.Parse(chan.Substring(0, 1));
            if (module > models.Count || !models[module - 1].StartsWith("42")) return chan;
            lock (sides)
            {
                if (chan.Length > 1) sides[module] = chan.Substring(1);
                else if (!sides.ContainsKey(module)) sides[module] = "A";
                return module + sides[module];
            }
        }

        // the words the program sends, kept as the numbers it reads back
        private static string Stored(string value)
        {
            string word = value.ToUpperInvariant();
            if (word == "ON" || word == "HIGH") return "1";
            if (word == "OFF" || word == "LOW") return "0";
            int mode = Array.IndexOf(modes, word);
            return mode >= 0 ? mode.ToString() : value;
        }
    }
}
