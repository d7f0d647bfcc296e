/*
 * Sends commands to instruments and reads their replies over one of three buses, chosen by
 * WelsaLix.globalVar.iInterfaceBus: 1 for a serial port, 2 for an NI-488.2 Device, 3 for a TCP
 * client. Callers open a handle with OpenConnection, then use WriteData, QueryData or ClearBuffer
 * on the same handle, and finally call CloseConnection. Connections live in static arrays indexed
 * by handle, so every instance shares them. Each method catches its own exceptions and shows them
 * in a message box instead of throwing.
 */
using System;
using System.Linq;
using System.IO.Ports;
using System.Windows;
using System.Threading;
using System.Windows.Controls;
using System.Text;
using System.Net.Sockets;
using NationalInstruments.NI4882;
using System.Globalization;

namespace CommClass
{
    public class procCommands
    {
        /// <summary>
        /// Slots are indexed by handle, so valid handles are 0 to 9; any other handle throws inside
        /// the try and only produces a message box.
        /// </summary>
        public static SerialPort[] _serialPort = new SerialPort[10];
        public static Device[] device = new Device[10];
        public static TcpClient[] server = new TcpClient[10];
        /// <summary>
        /// Shared by every call and overwritten with the stream of whichever TCP handle was used
        /// last.
        /// </summary>
        public static NetworkStream ns;

//------------------------ OPEN CONNECTION ------------------------//

        public void OpenConnection(int handle, string param1, int param2, int param3)
        {
            try
            {
                // Serial settings are fixed at 8 data bits, RTS handshake, no parity and one stop
                // bit; the same values are also written back into globalVar.
                if (WelsaLix.globalVar.iInterfaceBus == 1)
                {
                    WelsaLix.globalVar.iDataBits = 8;
                    WelsaLix.globalVar.handshake = Handshake.RequestToSend;
                    WelsaLix.globalVar.parity = Parity.None;
                    WelsaLix.globalVar.stopBits = StopBits.One;
                    _serialPort[handle] = new SerialPort();
                    _serialPort[handle].PortName = param1;
                    _serialPort[handle].BaudRate = param2;
                    _serialPort[handle].DataBits = WelsaLix.globalVar.iDataBits;
                    _serialPort[handle].Handshake = WelsaLix.globalVar.handshake;
                    _serialPort[handle].Parity = WelsaLix.globalVar.parity;
                    _serialPort[handle].StopBits = WelsaLix.globalVar.stopBits;
                    _serialPort[handle].ReadTimeout = 500;

                    _serialPort[handle].WriteTimeout = 500;

                    _serialPort[handle].Open();
                    // Set only after Open succeeds, because a failing Open jumps straight to the
                    // catch.
                    WelsaLix.globalVar.bPortOpen = true;
                }
                else if (WelsaLix.globalVar.iInterfaceBus == 2)
                    device[handle] = new Device(int.Parse(param1), (byte)param2, (byte)param3);
                else if (WelsaLix.globalVar.iInterfaceBus == 3)
                {
                    // param1 is the host and param2 the port; the constructor connects at once, so
                    // an unreachable host ends in the catch.
                    server[handle] = new TcpClient(param1, param2);
                    // A 500 ms receive timeout makes a silent instrument raise an exception in
                    // QueryData and ClearBuffer instead of blocking.
                    server[handle].ReceiveTimeout = 500;
                }
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message);
            }
        }

        private string ReplaceCommonEscapeSequences(string s)
        {
            // Turns the literal two-character text \n or \r into real line-end characters before
            // the string reaches the device.
            return s.Replace("\\n", "\n").Replace("\\r", "\r");
        }

        private string RemoveLineEndsAndPlus(string s)
        {
            return s.Replace("\n", "").Replace("\r", "").Replace("+","");
        }

//------------------------ CLOSE CONNECTION ------------------------//

        public void CloseConnection(int handle)
        {
            try
            {
                if (WelsaLix.globalVar.iInterfaceBus == 1)
                {
                    _serialPort[handle].Close();
                }
                else if (WelsaLix.globalVar.iInterfaceBus == 2)
                {
                    device[handle].Dispose();
                }
                else if (WelsaLix.globalVar.iInterfaceBus == 3)
                {
                    // The stream is closed before the client.
                    ns = server[handle].GetStream();
                    ns.Close();
                    server[handle].Close();
                }
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message);
            }
        }

        /// <summary>
        /// Parses the text with the current thread culture and prints it in en-US form; if parsing
        /// fails the input comes back unchanged. Under a de-DE culture "1,5" becomes "1.5", while
        /// under en-US "1,5" fails to parse (Float style does not accept group separators) and is
        /// returned as it was.
        /// </summary>
        public string ConvertCommaToDecimal(string CommaNumber)
        {
            double dbNum;      
            string sCurrentName = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
            CultureInfo sCurrentCulture = new CultureInfo(sCurrentName);

            CultureInfo sTargetCulture = new CultureInfo("en-US");

            if (!Double.TryParse(CommaNumber, NumberStyles.Float, sCurrentCulture, out dbNum))
                return CommaNumber;
            
            return dbNum.ToString(sTargetCulture);
        }

//------------------------ WRITE COMMAND ------------------------//

        public string WriteData(int handle, string cmd)
        {
            // "00" is returned on success and "1" after any exception.
            string sValue = "00";
            try
            {
                bool Ndigit = cmd.Any(x => char.IsDigit(x));

                // Only commands holding a digit and a space are rewritten; the text after the
                // first space is taken as the value.
                if (Ndigit == true && cmd.IndexOf(" ") > -1)
                {
                    int i = cmd.IndexOf(" ");
                    string sCommand = cmd.Substring(0, i);
                    i++;
                    string sValueParam = cmd.Substring(i, cmd.Length - i);

                    if (sValueParam.IndexOf(",") > -1)
                    {
                        // A value holding a comma and another space is left as it is; otherwise
                        // the command is rebuilt as name, space, converted value and a single
                        // trailing newline, so "VOLT 1,5\n" under de-DE becomes "VOLT 1.5\n".
                        if (sValueParam.IndexOf(" ") > -1)
                        {
                        }
                        else
                            cmd = sCommand + " " + ConvertCommaToDecimal(sValueParam.TrimEnd('\n')) + "\n";
                    }
                }

                if (WelsaLix.globalVar.iInterfaceBus == 1)
                {
                    // WriteLine adds the port's NewLine after the command.
                    _serialPort[handle].WriteLine(cmd);
                }
                else if (WelsaLix.globalVar.iInterfaceBus == 2)
                {
                    device[handle].Write(ReplaceCommonEscapeSequences(cmd));
                    // The check looks at the unescaped cmd, so it matches only a real newline
                    // after LOCAL; on a match the device is returned to local control after the
                    // write.
                    int iCheckIfLocal = cmd.IndexOf("LOCAL\n");
                    if (iCheckIfLocal > -1)
                        device[handle].GoToLocal();
                }
                else if (WelsaLix.globalVar.iInterfaceBus == 3)
                {
                    ns = server[handle].GetStream();
                    ns.Write(Encoding.ASCII.GetBytes(cmd), 0, cmd.Length);
                    // Pauses 30 ms after each TCP write before returning.
                    Thread.Sleep(30);
                }
                return sValue;
            }
            catch (Exception e1)
            {
                System.Windows.MessageBox.Show(e1.Message, "Communication Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                return "1";
            }
        }

//------------------------ QUERY COMMAND ------------------------//

        public string QueryData(int handle, string cmd) //read the request string from host
        {
            // "NULL" is what callers receive when a bus number matches no branch or the read
            // fails.
            string sInput = "NULL";
            string[] newWord;
            Byte[] data = new Byte[1024];

            try
            {
                if (WelsaLix.globalVar.iInterfaceBus == 1)
                {
                    _serialPort[handle].WriteLine(cmd);
                    // ReadLine blocks until NewLine arrives or the 500 ms timeout throws, which
                    // ends in the catch and a "NULL" result.
                    sInput = _serialPort[handle].ReadLine();
                }
                else if (WelsaLix.globalVar.iInterfaceBus == 2)
                {
                    device[handle].Write(ReplaceCommonEscapeSequences(cmd));
                    sInput = RemoveLineEndsAndPlus(device[handle].ReadString());
				}
                else if (WelsaLix.globalVar.iInterfaceBus == 3)
                {
                    ns = server[handle].GetStream();
                    ns.Write(Encoding.ASCII.GetBytes(cmd), 0, cmd.Length);
                    ns.Flush();
                    data = new Byte[1024];
                    // A single Read takes whatever has arrived, up to 1024 bytes, so a longer or
                    // split reply is cut at this point.
                    Int32 bytes = ns.Read(data, 0, data.Length);
                    sInput = Encoding.ASCII.GetString(data, 0, bytes);
                    sInput = sInput.Replace("\n", "").Replace("\r", "").Replace("+","");
                    
                // Only TCP replies get a leading zero: ".5" becomes "0.5" and "-.5" becomes
                // "-0.5"; "+.5" loses its plus first and also becomes "0.5".
                if (sInput.IndexOf(".") > -1)
                    {
                        newWord = sInput.Split('.');
                        if (newWord[0] == "") sInput = "0." + newWord[1];
                        else if (newWord[0] == "-") sInput = newWord[0] + "0." + newWord[1];
                    }
                }
                // Applied to every bus, so serial replies also lose "+" and "\r".
                sInput = sInput.Replace("+", "").Replace("\r", "");
                return sInput;
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message);
            }
            return "NULL";
        }

//------------------------ CLEAR BUFFER ------------------------//

        public string ClearBuffer(int handle)
        {
            string sInput = "NULL";
            Byte[] data = new Byte[1024];

            try
            {
                if (WelsaLix.globalVar.iInterfaceBus == 1)
                {
                    sInput = _serialPort[handle].ReadLine();

                }
                else if (WelsaLix.globalVar.iInterfaceBus == 2)
                {
                    sInput = RemoveLineEndsAndPlus(device[handle].ReadString());
                }
                else if (WelsaLix.globalVar.iInterfaceBus == 3)
                {
                    ns = server[handle].GetStream();
                    ns.Flush();
                    data = new Byte[1024];
                    Int32 bytes = ns.Read(data, 0, data.Length);
                    sInput = Encoding.ASCII.GetString(data, 0, bytes);
                    sInput = sInput.Replace("\n", "").Replace("\r", "").Replace("+","");

                }
                sInput = sInput.Replace("+","").Replace("\r","");
                return sInput;
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message);
            }
            return "NULL";
        }
    }
}
