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
                using (new Mutex(true, "SMSAppMutex"))
                {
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

        public static void Click(Form form, string name)
        {
            Get<Button>(form, name).PerformClick();
            Application.DoEvents();
        }
    }
}
