/*
 * Shows a dialog whose Send button depends on whether a vendor connection-manager subkey exists
 * under the current user's Software key. With no subkey, Send sets NOPROVIDER=1 and closes.
 * Otherwise Send checks for the manager's executable and launches it with NOPROVIDER=0. Cancel
 * starts the service named in its net.exe arguments, releases the named mutex shared with
 * SendMessage, and exits the application. The serial helpers form a chain: SendSMS hooks
 * ComPortDataRecieved, which signals receiveNow, and ExecCommand and ReadResponse wait on that
 * event to collect modem replies.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using static SolroLor.SMSMessage.SMSFields;
using System.IO.Ports;
using System.Linq;
using System.IO;
using System.Threading;
using Phoenix.Utils;
using System.Diagnostics;

namespace SolroLor
{
    public partial class InitialWWAN : Form
    {

        /// <summary>
        /// Entry point in smslock.dll declared with only an opcode and a status; SendMessage
        /// declares a wider signature for the same export name.
        /// </summary>
        [DllImport("smslock.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern UInt32 StartPTL(int opcode, int setstatus);

        /// <summary>
        /// Name of the system-wide mutex that both dialogs open and release; it must match the name
        /// used by whichever code created it.
        /// </summary>
        private string mutexName = "SMSAppMutex";
        /// <summary>
        /// Set from the serial port's event thread when characters arrive and waited on by
        /// ReadResponse; created unsignaled so the first wait blocks until data comes.
        /// </summary>
        private AutoResetEvent receiveNow;
        private Mutex mutex;
		/// <summary>
		/// 1 when the connection-manager subkey was found at construction, 0 otherwise;
		/// btSend_Click branches on it.
		/// </summary>
		int mbcInstalled;

        public InitialWWAN()
        {
            receiveNow = new AutoResetEvent(false);
            InitializeComponent();

            // Walks HKCU\Software\<vendor>\<product>. Only the last subkey's presence matters, and
            // a missing vendor key also leads to mbcInstalled = 0.
            Microsoft.Win32.RegistryKey currentUserKey =
                        Microsoft.Win32.Registry.CurrentUser;

            Microsoft.Win32.RegistryKey softwareKey =
                  currentUserKey.OpenSubKey("Software");
            Microsoft.Win32.RegistryKey lenovoKey =
                  softwareKey.OpenSubKey("Lenovo");
            Microsoft.Win32.RegistryKey mbcKey =
                  lenovoKey != null ? lenovoKey.OpenSubKey("MobileBroadbandConnect") : null;

            if (mbcKey != null)
				mbcInstalled = 1;
			else
				mbcInstalled = 0;
			
            currentUserKey.Close();
            softwareKey.Close();
            if (lenovoKey != null)
                lenovoKey.Close();
            if (mbcKey != null)
                mbcKey.Close();
			
            // The dialog shows itself as soon as it is built.
            Show();
        }

        /// <summary>
        /// Releases the shared mutex and closes without starting the service. A missing mutex, or
        /// one this thread does not own, makes OpenExisting or ReleaseMutex throw; that is only
        /// logged so the dialog still closes.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            try
            {
                using (mutex = Mutex.OpenExisting(mutexName))
                    mutex.ReleaseMutex();
            }
            catch (Exception ex)
            {
                Log.WriteLog(LogLevel.Debug, "Exception caught: ", ex);
            }

            Close();
        }

        private void btSend_Click(object sender, EventArgs e)
        {
			// No provider subkey: NOPROVIDER=1 is left in this process's environment for later
			// readers and the dialog closes.
			if (mbcInstalled == 0)
			{	
				Environment.SetEnvironmentVariable("NOPROVIDER", "1");
				
				Close();
				return;
			}
			
			// The subkey exists but the executable does not, so the dialog stays open with an
			// error and Send can be pressed again after installing.
			if (File.Exists(@"C:\Program Files\Lenovo\Mobile Broadband Connect\Wananc.exe") == false)
			{
				string s = "Mobile Broadband Connect is not installed, please install it and then try again.";
                MessageBox.Show(this, s, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand); 
				return;
			}
			
            // Set before Process.Start so the launched program inherits NOPROVIDER=0 from this
            // process's environment.
            Environment.SetEnvironmentVariable("NOPROVIDER", "0");

            ProcessStartInfo procInfo = new ProcessStartInfo(@"C:\Program Files\Lenovo\Mobile Broadband Connect\Wananc.exe");

            procInfo.CreateNoWindow = false;
            procInfo.Arguments = "";
            procInfo.UseShellExecute = false;
            procInfo.WorkingDirectory = @"C:\Program Files\Lenovo\Mobile Broadband Connect\";
            Process.Start(procInfo);
            
            // Blocks the UI thread for one second after the launch; the dialog remains open.
            Thread.Sleep(1000);

            return;
        }

        private void tbMessage_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Sends one text message through a modem in PDU mode: packs it, switches the modem to PDU
        /// mode, announces the length, then writes the hex PDU ended by Ctrl-Z (char 26). Any
        /// failure shows the error and returns false; the port is closed and the handler removed in
        /// every case.
        /// </summary>
        private bool SendSMS(string PhoneNumber, string MessageToSend, string ComPortName)
        {
            SerialPort port = new SerialPort(ComPortName, 57600, Parity.None, 8, StopBits.One);

            try
            {
                // Set the read/write timeouts
                port.ReadTimeout = 5000;
                port.WriteTimeout = 5000;
                port.DataReceived += new SerialDataReceivedEventHandler(ComPortDataRecieved);

                port.Open();
                port.DtrEnable = true;
                port.RtsEnable = true;

                //Packing the Short Message
                //The string formed is in HEX format
                string s = "";

                foreach (byte b in SMSPacker.Pack(new SMSMessage(PhoneNumber, MessageToSend)))
                {
                    // Each byte becomes two uppercase hex digits, e.g. 0x0A gives "0A", so
                    // s.Length is twice the byte count.
                    s += b.ToString("X2");
                }

                //Sending the Message to Modem in PDU mode
                ExecCommand("AT+CMGF=0", 5000, "Failed ToolBar send CMGF", port);
                // The announced length leaves out the first packed byte: a 24-byte PDU gives 48
                // hex digits and AT+CMGS=23.
                port.Write("AT+CMGS=" + (s.Length / 2 - 1) + "\r\n");
                port.Write(s + Char.ConvertFromUtf32(26));
                string response = ReadResponse(5000, port);

                // ReadResponse also returns on an ERROR terminator, so this check is what turns a
                // modem rejection into a failure.
                if (response.Length == 0 || !(response.EndsWith("\r\nOK\r\n")))
                {
                    throw new ApplicationException("No success message was received.");
                }
            }

            catch (Exception ex)
            {
                Cursor.Current = Cursors.Default;
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);

                return false;
            }

            finally
            {
                if (port != null)
                {
                    port.Close();
                    port.DataReceived -= new SerialDataReceivedEventHandler(ComPortDataRecieved);
                    port = null;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs on the port's event thread; only character arrivals wake the reader, not
        /// end-of-file notices.
        /// </summary>
        private void ComPortDataRecieved(object sender, SerialDataReceivedEventArgs e)
        {
            if (e.EventType == SerialData.Chars)
            {
                receiveNow.Set();
            }
        }

        /// <summary>
        /// Clears both port buffers and resets receiveNow before writing, so leftover replies or a
        /// stale signal cannot satisfy this command's wait. Any failure, including an ERROR reply,
        /// is rethrown wrapped with errorMessage.
        /// </summary>
        private string ExecCommand(string command, int responseTimeout, string errorMessage, SerialPort port)
        {
            try
            {
                port.DiscardOutBuffer();
                port.DiscardInBuffer();
                receiveNow.Reset();
                port.Write(command + "\r");

                string response = ReadResponse(responseTimeout, port);

                if (response.Length == 0 || !(response.EndsWith("\r\nOK\r\n")))
                {
                	throw new ApplicationException("No success message was received.");
                }

                return response;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Appends whatever has arrived after each signal until the text ends with an OK or ERROR
        /// terminator. Each wait gets the full timeout, so a slow trickle can take longer in total;
        /// an expired wait throws, telling partial data apart from none.
        /// </summary>
        private string ReadResponse(int timeout, SerialPort port)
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
                    {
                        throw new ApplicationException("Response received is incomplete.");
                    }
                    else
                    {
                        throw new ApplicationException("No data received from phone.");
                    }
                }
            } while (!buffer.EndsWith("\r\nOK\r\n") && !buffer.EndsWith("\r\nERROR\r\n"));

            return buffer;
        }

        private void InitialWWAN_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Starts the service with a hidden net.exe and does not wait for it, releases the shared
        /// mutex (failures only logged), then ends the message loop.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            ProcessStartInfo info = new ProcessStartInfo("net.exe");
            info.WindowStyle = ProcessWindowStyle.Hidden;
            info.CreateNoWindow = true;
            info.Arguments = @"start ""SolroLor Service""";
            Process.Start(info);

            try
            {
                using (mutex = Mutex.OpenExisting(mutexName))
                    mutex.ReleaseMutex();
            }
            catch (Exception ex)
            {
                Log.WriteLog(LogLevel.Debug, "Exception caught: ", ex);
            }

            Application.Exit();
            Close();
        }
    }
}
