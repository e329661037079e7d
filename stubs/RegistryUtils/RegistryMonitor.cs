// Stand-in for the outside RegistryUtils.RegistryMonitor class, whose usual form waits on a
// Windows API that Mono lacks. This one polls the key through Microsoft.Win32.Registry, opening it
// anew each time so that changes written by other processes are seen. Only what SendMessage calls
// is here.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace RegistryUtils
{
    public class RegistryMonitor
    {
        private readonly RegistryKey hive;
        private readonly string subKeyName;
        private volatile Thread watcher;

        public event EventHandler RegChanged;
        public event ErrorEventHandler Error;

        /// <summary>
        /// name is a full key name such as HKEY_LOCAL_MACHINE\SYSTEM\...; any hive other than
        /// HKEY_CURRENT_USER is taken as HKEY_LOCAL_MACHINE.
        /// </summary>
        public RegistryMonitor(string name)
        {
            int slash = name.IndexOf('\\');
            hive = name.Substring(0, slash) == "HKEY_CURRENT_USER" ? Registry.CurrentUser : Registry.LocalMachine;
            subKeyName = name.Substring(slash + 1);
        }

        public void Start()
        {
            Thread thread = new Thread(Watch);
            thread.IsBackground = true;
            watcher = thread;
            thread.Start();
        }

        /// <summary>
        /// Does not wait for the watching thread, so it may be called from that thread.
        /// </summary>
        public void Stop()
        {
            watcher = null;
        }

        private void Watch()
        {
            try
            {
                string last = ReadValues();
                while (watcher == Thread.CurrentThread)
                {
                    Thread.Sleep(200);
                    string now = ReadValues();
                    if (now != last && watcher == Thread.CurrentThread)
                    {
                        last = now;
                        EventHandler handler = RegChanged;
                        if (handler != null)
                            handler(this, EventArgs.Empty);
                    }
                }
            }
            // Mono aborts background threads when the program ends; that is no watch failure.
            catch (Exception ex) when (!(ex is ThreadAbortException))
            {
                ErrorEventHandler handler = Error;
                if (handler != null)
                    handler(this, new ErrorEventArgs(ex));
            }
        }

        private string ReadValues()
        {
            using (RegistryKey key = hive.OpenSubKey(subKeyName))
            {
                if (key == null)
                    throw new IOException("Registry key not found: " + subKeyName);
                return string.Join("\n", key.GetValueNames().Select(n => n + "=" + key.GetValue(n)));
            }
        }
    }
}
