using System;
using System.Threading;
using System.Windows.Forms;
using SolroLor;

namespace SMSProvisionApp
{
    static class Program
    {
        /// <summary>
        /// Opens the screen named by the first argument. The screens release SMSAppMutex, which
        /// only its owner, this thread, can do, so it is held for the whole run.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            using (Mutex mutex = new Mutex(true, "SMSAppMutex"))
            {
                Form form;
                switch (args.Length > 0 ? args[0] : "")
                {
                    case "FirstAuth": form = new FirstAuth(); break;
                    case "InitialWWAN": form = new InitialWWAN(); break;
                    case "SendMessage": form = new SendMessage(); break;
                    default:
                        Console.WriteLine("Usage: SMSProvisionApp FirstAuth|InitialWWAN|SendMessage");
                        return 1;
                }
                Application.Run(form);
            }
            return 0;
        }
    }
}
