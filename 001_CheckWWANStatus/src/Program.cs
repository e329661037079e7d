/*
 * Finds a modem serial port in the HKLM HARDWARE\DEVICEMAP\SERIALCOMM map, opens it and asks the
 * device over AT commands whether its radio is powered, then stores the answer as the DWORD
 * WWANActive under a fixed HKLM key. Main tries three device names in turn, falling to the next
 * when opening or querying throws. CheckWWANPort sets up and opens the shared static port.
 * ExecCommand writes each command, and ReadResponse gathers the reply, woken through the shared
 * receiveNow event that the DataReceived handler sets. The static wwanOn flag carries the result
 * from CheckWWANPort back to Main.
 */
using System;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Diagnostics;
using Microsoft.Win32;
using System.Threading;

namespace CheckWWANStatus
{
    class Program
    {
        /// <summary>
        /// Set only when AT+CFUN? reports state 1; stays false on every other path.
        /// </summary>
        private static bool wwanOn = false;
        public static AutoResetEvent receiveNow;
        public static SerialPort port;

        private static void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Only character arrivals wake the reader; end-of-file notices are ignored.
            if (e.EventType == SerialData.Chars)
            {
                receiveNow.Set();
            }
        }

        /// <summary>
        /// Throws if the port can't be opened or either command fails, which is how Main knows to
        /// try the next device name.
        /// </summary>
        public static void CheckWWANPort(string portName)
        {
            Trace.WriteLine("CheckWWANPort " + portName);
            port.PortName = portName;
            port.BaudRate = 19200;
            port.DataBits = 8;
            port.StopBits = StopBits.One;
            port.Parity = Parity.None;
            port.ReadTimeout = 300;
            port.WriteTimeout = 300;
            port.Encoding = Encoding.GetEncoding("iso-8859-1");
            port.DataReceived += new SerialDataReceivedEventHandler(port_DataReceived);
            port.Open();
            port.DtrEnable = true;
            port.RtsEnable = true;

            // A plain AT first checks that a device answers before its power state is queried.
            ExecCommand("AT", 5000, "No phone connected at " + portName + ".");
            string resp = ExecCommand("AT+CFUN?", 5000, "Query WWAN card power on failed");
            Trace.WriteLine("AT+CFUN? - " + resp);
            // For a reply such as "\r\n+CFUN: 1\r\n\r\nOK\r\n", the last colon is the one after
            // CFUN, and i + 2 skips the colon and space to reach "1".
            int i = resp.LastIndexOf(":");
            if (i >= 0 && resp.Length > i + 2)
            {
                string wwanState = resp.Substring(i + 2, 1);
                Trace.WriteLine("AT+CFUN? result is " + wwanState);
                if (wwanState == "1")
                {
                    wwanOn = true;
                }
            }
        }

        /// <summary>
        /// Called from Main's catch blocks so the next attempt can reuse the static port.
        /// </summary>
        public static void ClosePort()
        {
            port.Close();
            port.DataReceived -= new SerialDataReceivedEventHandler(port_DataReceived);
        }

        /// <summary>
        /// Each wait gets the full timeout again, so a reply arriving in several chunks can take
        /// longer than one timeout in total; a silent gap throws, with a message saying whether any
        /// data had come.
        /// </summary>
        public static string ReadResponse(int timeout)
        {
            string buffer = string.Empty;
            do
            {
                if (receiveNow.WaitOne(timeout, false))
                {
                    buffer += port.ReadExisting();
                }
                else
                {
                    if (buffer.Length > 0)
                        throw new ApplicationException("Response received is incomplete.");
                    else
                        throw new ApplicationException("No data received from phone.");
                }
            }
            while (!buffer.EndsWith("\r\nOK\r\n") && !buffer.EndsWith("\r\nERROR\r\n"));

            return buffer;
        }

        public static string ExecCommand(string command, int responseTimeout, string errorMessage)
        {
            try
            {
                // Clearing both buffers and resetting the event keeps leftovers from an earlier
                // command from ending this read early.
                port.DiscardOutBuffer();
                port.DiscardInBuffer();
                receiveNow.Reset();
                port.Write(command + "\r");

                string input = ReadResponse(responseTimeout);
                // An ERROR reply also lands here, because only OK counts as success.
                if (input.Length == 0 || !input.EndsWith("\r\nOK\r\n"))
                    throw new ApplicationException("No success message was received.");
                return input;
            }
            catch (Exception ex)
            {
                // Every failure is rewrapped with the caller's message, keeping the cause as the
                // inner exception.
                throw new ApplicationException(errorMessage, ex);
            }
        }

        static int Main(string[] args)
        {
            string keyTarget = @"SOFTWARE\Phoenix Technologies\ThinkVantage\SolroLor";
            // CreateSubKey opens the key, or makes it if absent, so the result can always be
            // written.
            RegistryKey csKey = Registry.LocalMachine.CreateSubKey(keyTarget);
            receiveNow = new AutoResetEvent(false);
                
            // Stays "0" when the device name below isn't listed, and CheckWWANPort is then tried
            // with that name.
            string comPort = "0";
                
            RegistryKey localMachineKey = Registry.LocalMachine;
            RegistryKey hardwareKey = localMachineKey.OpenSubKey("HARDWARE");
            RegistryKey deviceMapKey = hardwareKey.OpenSubKey("DEVICEMAP");
            RegistryKey serialCommKey = deviceMapKey.OpenSubKey("SERIALCOMM");
            string PortName = "";

            try
            {
                if (serialCommKey == null)
                {
                    Trace.WriteLine("SERIALCOMM key not found");
                    // With no port map, the value 1 is written, the same as a missing or
                    // powered-off card.
                    csKey.SetValue("WWANActive", 1, RegistryValueKind.DWord);
                    csKey.Close();
                    Trace.WriteLine("SERIALCOMM key not found");
                    return 0;
                }
                    
                foreach (string name in serialCommKey.GetValueNames())
                {
                    if (name == @"\Device\lnvomdm0")
                    {
                        comPort = (string)serialCommKey.GetValue(name);
                        Trace.WriteLine("detected device mgr port " + comPort);
                    }
                }

                PortName = comPort;
                port = new SerialPort();
                CheckWWANPort(PortName);
                Trace.WriteLine("now using device mgr lnvomdm0 port " + PortName);
            }
            catch (Exception)
            {
                // The second device name is tried only after the first attempt threw.
                ClosePort();
                comPort = "0";
                try
                {
                    foreach (string name in serialCommKey.GetValueNames())
                    {
                        if (name == @"\Device\lnvocard0")
                        {
                            comPort = (string)serialCommKey.GetValue(name);
                            Trace.WriteLine("detected device mgr port " + comPort);
                        }
                    }
                    PortName = comPort;
                    port = new SerialPort();
                    CheckWWANPort(PortName);
                    Trace.WriteLine("now using device mgr lnvocard0 port " + PortName);                        
                }
                catch (Exception)
                {
                    // Third and last fallback device name.
                    ClosePort();
                    comPort = "0";
                    try
                    {
                        foreach (string name in serialCommKey.GetValueNames())
                        {
                            if (name == @"\Device\lnvomdm20")
                            {
                                comPort = (string)serialCommKey.GetValue(name);
                                Trace.WriteLine("detected device mgr port " + comPort);
                            }
                        }
                        PortName = comPort;
                        port = new SerialPort();
                        CheckWWANPort(PortName);
                        Trace.WriteLine("now using device mgr lnvomdm20 port " + PortName);
                    }
                    catch (Exception)
                    {
                        ClosePort();
                        Trace.WriteLine("WWAN card not present");
                        // All three names failed, so the card counts as absent.
                        csKey.SetValue("WWANActive", 1, RegistryValueKind.DWord);
                        csKey.Close();
                        return 0;
                    }
                }
            }
            localMachineKey.Close();
            hardwareKey.Close();
            deviceMapKey.Close();
            serialCommKey.Close();

            Trace.WriteLine("WWAN card found at " + PortName);
            Trace.WriteLine("WWAN is " + (wwanOn ? "ON" : "OFF"));
            // The value is inverted: 0 means the radio is on, 1 means off or absent.
            csKey.SetValue("WWANActive", (wwanOn ? 0 : 1), RegistryValueKind.DWord);
            csKey.Close();

            // Every path returns 0, so the outcome reaches callers only through the registry
            // value.
            return 0;
        }
    }
}
