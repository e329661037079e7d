/*
 * Asks for a lock phrase and checks it through the native StartPTL call, allowing three wrong
 * entries per process. The result is passed on through process environment variables (PAPFAILED,
 * FORGOTLOCK) and through papok, which OnClosing reads. When the form closes without success or
 * the forgot path, OnClosing starts the service, releases the shared named mutex and exits the
 * application. A registry monitor started in the constructor calls OnRegChanged, which sets
 * stopServiceOnExit and closes the form when bit 0 of Type2 is set. The serial helpers chain
 * DataReceived to receiveNow, and ExecCommand and ReadResponse wait on it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using Phoenix.Utils;

using static SolroLor.SMSMessage.SMSFields;

namespace SolroLor
{
    public partial class SendMessage : Form
    {
        /// <summary>
        /// Native entry taking an opcode, a status, an ANSI string with its length, and ten byte
        /// arrays marshalled as pointers to unsigned bytes.
        /// </summary>
        [DllImport("smslock.dll", SetLastError = true,CharSet=CharSet.Ansi)]
        private static extern UInt32 StartPTL(int opcode,
                                       int setstatus,
                                       string string1,
                                       int sizestr,
                                       [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)]
                                         byte[] out1,
                                       [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)]
                                         byte[] out2,
                                       [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)]
                                         byte[] out3,
                                       [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)]
                                         byte[] out4,
                                       [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)]
                                         byte[] out5,
                                       [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)]
                                         byte[] out6,
                                       [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)]
                                         byte[] out7,
                                       [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)]
                                         byte[] out8,
                                       [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)]
                                         byte[] out9,
                                       [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)]
                                         byte[] out10);

        /// <summary>
        /// Logs at Info level with the two parts joined by " - ".
        /// </summary>
        void WriteLog(string msg1, string msg2)
        {
            Log.WriteLog(LogLevel.Info, msg1 + " - " + msg2, 0L);
        }

        /// <summary>
        /// Static, so every SendMessage in the process shares the count and a new form does not
        /// reset it; it starts at 3 and drops by one per rejected phrase.
        /// </summary>
        private static int attempts = 3;
        private string mutexName = "SMSAppMutex";
        private AutoResetEvent receiveNow;
        private Mutex mutex;
        /// <summary>
        /// 1 after an accepted phrase or the forgot path, 0 otherwise; OnClosing starts the service
        /// and exits the application only while it is 0.
        /// </summary>
        int papok;
        /// <summary>
        /// Never assigned, so null is passed for each output array of StartPTL.
        /// </summary>
        byte[] NULL2;
        private RegistryUtils.RegistryMonitor registryMonitor;
        /// <summary>
        /// Set to 1 by any registry change notification, and by OnClosing once it has started the
        /// service. After that, closing never restarts the service.
        /// </summary>
        int stopServiceOnExit;

        public SendMessage()
        {
            // The monitor starts before the controls exist; OnRegChanged and OnError re-post
            // themselves to the UI thread.
            string notificationKeyPath = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\IBMPMSVC\Parameters\Notification";

            registryMonitor = new RegistryUtils.RegistryMonitor(notificationKeyPath);
            registryMonitor.RegChanged += new EventHandler(this.OnRegChanged);
            registryMonitor.Error += new ErrorEventHandler(this.OnError);
            registryMonitor.Start();

            receiveNow = new AutoResetEvent(false);
            InitializeComponent();
            // The failure labels start empty and are filled only after a rejected phrase.
            FailText.Text = "";
            FailCount.Text = "";
            Papentry.Focus();
            Show();
        }

        /// <summary>
        /// Set on the monitor's thread before re-posting, so any change, not just a switch-off,
        /// stops OnClosing from starting the service.
        /// </summary>
        private void OnRegChanged(object sender, EventArgs e)
        {
            stopServiceOnExit = 1;
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler(OnRegChanged), new object[] { sender, e });
                return;
            }

            int wirelessType2Switch;

            Microsoft.Win32.RegistryKey localMachineKey =
                        Microsoft.Win32.Registry.LocalMachine;

            Microsoft.Win32.RegistryKey systemKey =
                  localMachineKey.OpenSubKey("SYSTEM");
            Microsoft.Win32.RegistryKey controlSetKey =
                  systemKey.OpenSubKey("CurrentControlSet");
            Microsoft.Win32.RegistryKey servicesKey =
                  controlSetKey.OpenSubKey("Services");
            Microsoft.Win32.RegistryKey pmServiceKey =
                  servicesKey.OpenSubKey("IBMPMSVC");
            Microsoft.Win32.RegistryKey parametersKey =
                  pmServiceKey.OpenSubKey("Parameters");
            Microsoft.Win32.RegistryKey notificationKey =
                  parametersKey.OpenSubKey("Notification");

            // Closes when bit 0 of Type2 is set: Type2 = 3 gives 3 & 1 = 1 and closes, while Type2
            // = 2 gives 0 and the form stays open. Because stopServiceOnExit is already 1, that
            // close starts no service and does not exit the application.
            if (notificationKey != null)
            {
                foreach (string value in notificationKey.GetValueNames())
                {
                    if (value == "Type2")
                    {
                        wirelessType2Switch = (int)notificationKey.GetValue(value);

                        WriteLog("", "Wireless switch Type2 query: " + wirelessType2Switch.ToString());

                        if ((wirelessType2Switch & 1) == 1) 
                        {
                            WriteLog("", "Wireless switch is turned off, quit app...");
                            Close();
                        }
                    }
                }
                notificationKey.Close();
            }
            parametersKey.Close();
            pmServiceKey.Close();
            servicesKey.Close();
            controlSetKey.Close();
            systemKey.Close();
        }

        /// <summary>
        /// After a monitor error, monitoring is stopped on the UI thread.
        /// </summary>
        private void OnError(object sender, ErrorEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new ErrorEventHandler(OnError), new object[] { sender, e });
                return;
            }
            StopRegistryMonitor();
        }

        /// <summary>
        /// The null check makes a second call do nothing, and clearing the field drops both
        /// subscriptions.
        /// </summary>
        private void StopRegistryMonitor()
        {
            if (registryMonitor != null)
            {
                registryMonitor.Stop();
                registryMonitor.RegChanged -= new EventHandler(this.OnRegChanged);
                registryMonitor.Error -= new ErrorEventHandler(this.OnError);
                registryMonitor = null;
            }
        }

        private void label1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Releases the shared mutex and closes. Close runs OnClosing, which may still start the
        /// service while papok is 0.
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
            // Both tests match only an empty box. The message texts come from labels whose text is
            // set from the form's resources.
            if (Papentry.Text.Equals("") || Papentry.Text.Length < 1)
            {
                MessageBox.Show(this, labelEmptyLP.Text, labelError.Text);
                return;
            }

            // The phrase is lowercased and passed with its length and opcode 15. Any nonzero
            // return counts as a wrong phrase.
            uint rc = StartPTL(15, 0, Papentry.Text.ToLower(), Papentry.Text.ToLower().Length, NULL2, NULL2, NULL2, NULL2,
                                    NULL2, NULL2, NULL2, NULL2, NULL2, NULL2);
            if (rc != 0)
            {
                // Example: the first wrong entry leaves 2 and FailCount shows the prompt followed
                // by "2"; the third brings the count to 0.
                attempts--;
                FailText.Text = labelLPwrong.Text;
                FailCount.Text = labelAttempPrompt.Text + attempts.ToString();

                if (attempts == 0)
                {
                    // papok stays 0, so the Close below also runs OnClosing's service start,
                    // second mutex release and application exit unless a registry change already
                    // set stopServiceOnExit.
                    Environment.SetEnvironmentVariable("PAPFAILED", "1");
                    papok = 0;
                    //permit the normal SMSUnlockCredential processing path to be executed by releasing
                    //the mutex and opening the outer dialog.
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
            }
            else
            {
                // papok = 1 makes OnClosing skip the service start, so only this form closes.
                Environment.SetEnvironmentVariable("PAPFAILED", "0");
                papok = 1;
                Close();
            }
        }

        /// <summary>
        /// Runs on every close of this form, whether from the X button, Close or Application.Exit.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            WriteLog("Provisioning App SendMessage", "X button OnClosing");
            if (papok == 0)        
            {
                if (stopServiceOnExit == 0)
                {
                    // Application.Exit below raises Closing on this form again, and Mono's does not
                    // guard against that: the service is started once.
                    stopServiceOnExit = 1;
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
                }
            }
        }

        private void tbMessage_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Same PDU-mode send as the dialog's other SendSMS, but failures are only logged with no
        /// message box; returns false on any failure.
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
                    s += b.ToString("X2");
                }

                //Sending the Message to Modem in PDU mode
                ExecCommand("AT+CMGF=0", 5000, "Failed ToolBar send CMGF", port);
                port.Write("AT+CMGS=" + (s.Length / 2 - 1) + "\r\n");
                port.Write(s + Char.ConvertFromUtf32(26));
                string response = ReadResponse(5000, port);

                if (response.Length == 0 || !(response.EndsWith("\r\nOK\r\n")))
                {
                    throw new ApplicationException("No success message was received.");
                }
            }

            catch (Exception ex)
            {
                Log.WriteLog(LogLevel.Debug, "Exception caught: ", ex);
                Cursor.Current = Cursors.Default;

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
        /// Runs on the port's event thread and wakes ReadResponse only for character arrivals.
        /// </summary>
        private void ComPortDataRecieved(object sender, SerialDataReceivedEventArgs e)
        {
            if (e.EventType == SerialData.Chars)
            {
                receiveNow.Set();
            }
        }

        /// <summary>
        /// Discards old data and resets the event before writing, so only this command's reply is
        /// read; failures are rethrown wrapped with errorMessage.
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
        /// Reads until an OK or ERROR terminator; each expired wait throws, and the message tells
        /// partial data apart from none.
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

        private void SendMessage_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Application.Exit closes this form too, so OnClosing runs. With papok and
        /// stopServiceOnExit still 0, it repeats the net.exe start and the mutex release.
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

        /// <summary>
        /// papok = 1 keeps OnClosing from starting the service or exiting the application;
        /// FORGOTLOCK=1 stays in the process environment for later readers.
        /// </summary>
        private void ForgotLockPhrase_Click(object sender, EventArgs e)
        {
            papok = 1;
            Environment.SetEnvironmentVariable("FORGOTLOCK", "1");
            Close();
        }
    }
}
