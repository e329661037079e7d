using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// Runs a screen test on its own STA thread that owns SMSAppMutex, as SMSProvisionApp's Main
    /// does, so that the screens can release it.
    /// </summary>
    static class Ui
    {
        public static void Run(Action body)
        {
            TestEnv.Init();
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                // Screens of earlier tests may still hold the mutex open, so it is taken by waiting.
                using (Mutex mutex = new Mutex(false, "SMSAppMutex"))
                {
                    try
                    {
                        mutex.WaitOne();
                    }
                    catch (AbandonedMutexException)
                    {
                    }
                    try
                    {
                        body();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                        form.Dispose();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static T Get<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls[name];
        }

        public static void Type(Form form, string name, string text)
        {
            form.Controls[name].Text = text;
            Application.DoEvents();
        }

        /// <summary>
        /// Handles the screen's messages until done is true or ms milliseconds have passed.
        /// </summary>
        public static bool PumpUntil(Func<bool> done, int ms = 5000)
        {
            for (int waited = 0; !done() && waited < ms; waited += 50)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return done();
        }

        public static void Click(Form form, string name)
        {
            Get<Button>(form, name).PerformClick();
            Application.DoEvents();
        }
    }
}
