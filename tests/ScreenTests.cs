/*
 * Drives the FirstAuth, SendMessage and InitialWWAN screens by setting control text and clicking
 * buttons by name. Each body runs through Ui.Run, on a thread that holds SMSAppMutex. The tests
 * check the outcome through the environment variables the screens set, the smslock.txt store in
 * TestEnv.Root, whether forms were disposed, and the service starts counted by
 * TestEnv.ServiceStarts. The phrase set on FirstAuth in one test is then entered on SendMessage,
 * so the two screens share the store.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using SolroLor;
using Xunit;

namespace Tests
{
    public class FirstAuthTests
    {
        [Fact]
        public void PhraseRulesKeepSubmitOffOrShowTheirMessage()
        {
            Ui.Run(() =>
            {
                string store = Path.Combine(TestEnv.Root, "smslock.txt");
                // The store's content is taken before the test starts, so the last assertion can
                // show that a failed submit left it unchanged.
                string stored = File.Exists(store) ? File.ReadAllText(store) : null;
                // With SELFNUMSAVE cleared, the final valid submit reaches the failure shown by
                // labelSetSIMFailed.
                Environment.SetEnvironmentVariable("SELFNUMSAVE", null);
                var form = new FirstAuth();
                var submit = Ui.Get<Button>(form, "SubmitButton");
                var error = Ui.Get<Label>(form, "ErrorBox");
                Assert.Same(form.Controls["CreateLockPhrase"], form.ActiveControl);

                Ui.Type(form, "CreateLockPhrase", "open sesame");
                Ui.Type(form, "ConfirmLockPhrase", "open sesam");
                // Phrases that differ keep submit disabled.
                Assert.False(submit.Enabled);

                Ui.Type(form, "CreateLockPhrase", "open sesam ");
                Ui.Type(form, "ConfirmLockPhrase", "open sesam ");
                // A phrase ending in a space shows the labelLeadingSpaces message and keeps submit
                // disabled.
                Assert.Equal(form.Controls["labelLeadingSpaces"].Text, error.Text);
                Assert.False(submit.Enabled);

                Ui.Type(form, "CreateLockPhrase", "open-sesame");
                Ui.Type(form, "ConfirmLockPhrase", "open-sesame");
                Assert.True(submit.Enabled);
                Ui.Click(form, "SubmitButton");
                // The hyphen passes the checks that enable submit, but it is rejected on submit
                // with labelCharInvalid, and the form stays open.
                Assert.Equal(form.Controls["labelCharInvalid"].Text, error.Text);
                Assert.False(form.IsDisposed);

                // Without the SIM's number, smslock.dll refuses it, and the phrase is not stored.
                Ui.Type(form, "CreateLockPhrase", "open sesame");
                Ui.Type(form, "ConfirmLockPhrase", "open sesame");
                Ui.Click(form, "SubmitButton");
                Assert.Equal(form.Controls["labelSetSIMFailed"].Text, error.Text);
                Assert.False(form.IsDisposed);
                Assert.Equal(stored, File.Exists(store) ? File.ReadAllText(store) : null);
            });
        }

        [Fact]
        public void PhraseSetOnFirstAuthUnlocksSendMessageInAnyCase()
        {
            Ui.Run(() =>
            {
                // The quotes in the variable do not reach the store, as the assertion on
                // smslock.txt shows.
                Environment.SetEnvironmentVariable("SELFNUMSAVE", "\"+4912345\"");
                var otherWindow = new Form();
                otherWindow.Show();
                var first = new FirstAuth();
                Ui.Type(first, "CreateLockPhrase", "Open Sesame;42");
                Ui.Type(first, "ConfirmLockPhrase", "Open Sesame;42");
                Ui.Click(first, "SubmitButton");

                Assert.True(first.IsDisposed);
                // A successful submit disposes only FirstAuth. Cancel, in contrast, also disposes
                // the other window.
                Assert.False(otherWindow.IsDisposed);
                // The store holds the number and then the phrase in lower case: "Open Sesame;42"
                // becomes "open sesame;42".
                Assert.Equal(new[] { "+4912345", "open sesame;42" }, File.ReadAllLines(Path.Combine(TestEnv.Root, "smslock.txt")));

                // An expected count of 0 is always met, so this returns the current count at once.
                int starts = TestEnv.ServiceStarts(0);
                var prompt = SendMessageTests.Open();
                // Typing the phrase with different case still unlocks, since it matches after
                // lower-casing.
                Ui.Type(prompt, "Papentry", "OPEN sesame;42");
                Ui.Click(prompt, "btSend");

                Assert.Equal("0", Environment.GetEnvironmentVariable("PAPFAILED"));
                Assert.True(prompt.IsDisposed);
                // This waits the full three seconds for one more start. The count must stay
                // unchanged, so a successful unlock starts no service.
                Assert.Equal(starts, TestEnv.ServiceStarts(starts + 1));
            });
        }

        [Fact]
        public void CancelStartsTheServiceAndEndsTheApplication()
        {
            Ui.Run(() =>
            {
                var otherWindow = new Form();
                otherWindow.Show();
                var form = new FirstAuth();
                int starts = TestEnv.ServiceStarts(0);
                Ui.Click(form, "CancelButton");

                Assert.True(form.IsDisposed);
                // Cancel disposes every open form, including the unrelated window.
                Assert.True(otherWindow.IsDisposed);
                // Here the expected start arrives, so ServiceStarts returns early with starts + 1.
                Assert.Equal(starts + 1, TestEnv.ServiceStarts(starts + 1));
            });
        }
    }

    public class SendMessageTests
    {
        const string Notification = @"SYSTEM\CurrentControlSet\Services\IBMPMSVC\Parameters\Notification";

        static void SetWirelessSwitch(int type2)
        {
            // Type2 is the switch state that the screen watches. 0 keeps the prompt open, and the
            // switch test shows that 2 leaves it open while 1 closes it.
            Registry.LocalMachine.CreateSubKey(Notification).SetValue("Type2", type2, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Opens the prompt with the switch on and gives its watch time to read the key.
        /// </summary>
        internal static SendMessage Open()
        {
            SetWirelessSwitch(0);
            var form = new SendMessage();
            // The condition is never true, so this pumps for a fixed 600 ms. That covers three of
            // RegistryMonitor's 200 ms polls, so its first read is taken before the test changes
            // the key.
            Ui.PumpUntil(() => false, 600);
            return form;
        }

        [Fact]
        public void ThreeWrongPhrasesFailAndStartTheService()
        {
            Ui.Run(() =>
            {
                var form = Open();
                Assert.Same(form.Controls["Papentry"], form.ActiveControl);
                int starts = TestEnv.ServiceStarts(0);
                Ui.Type(form, "Papentry", "not the phrase");

                Ui.Click(form, "btSend");
                Assert.Equal(form.Controls["labelLPwrong"].Text, form.Controls["FailText"].Text);
                // After one wrong phrase the counter shows the prompt text followed by 2, the
                // attempts left.
                Assert.Equal(form.Controls["labelAttempPrompt"].Text + "2", form.Controls["FailCount"].Text);
                Ui.Click(form, "btSend");
                // A second wrong phrase still leaves the form open.
                Assert.False(form.IsDisposed);
                // As when another process holds SMSAppMutex: the screen cannot release it.
                System.Threading.Mutex.OpenExisting("SMSAppMutex").ReleaseMutex();
                Ui.Click(form, "btSend");

                // The third wrong phrase sets PAPFAILED to 1, closes the screen even though the
                // mutex was already released, and starts the service once.
                Assert.Equal("1", Environment.GetEnvironmentVariable("PAPFAILED"));
                Assert.True(form.IsDisposed);
                Assert.Equal(starts + 1, TestEnv.ServiceStarts(starts + 1));
            });
        }

        [Fact]
        public void ForgottenPhraseClosesWithoutServiceStart()
        {
            Ui.Run(() =>
            {
                var form = Open();
                int starts = TestEnv.ServiceStarts(0);
                Ui.Click(form, "ForgotLockPhrase");

                // Forgot closes the screen with FORGOTLOCK set to 1, and no service start follows
                // within the wait.
                Assert.Equal("1", Environment.GetEnvironmentVariable("FORGOTLOCK"));
                Assert.True(form.IsDisposed);
                Assert.Equal(starts, TestEnv.ServiceStarts(starts + 1));
            });
        }

        [Fact]
        public void WirelessSwitchTurnedOffClosesWithoutServiceStart()
        {
            Ui.Run(() =>
            {
                var form = Open();
                int starts = TestEnv.ServiceStarts(0);

                SetWirelessSwitch(2);
                // A value of 2 must not close the screen within 1.5 seconds, so PumpUntil must
                // time out and return false.
                Assert.False(Ui.PumpUntil(() => form.IsDisposed, 1500));
                SetWirelessSwitch(1);
                // After the change to 1, the default five seconds are allowed for the watch to
                // notice it and close the screen.
                Assert.True(Ui.PumpUntil(() => form.IsDisposed));
                Assert.Equal(starts, TestEnv.ServiceStarts(starts + 1));
            });
        }
    }

    public class InitialWWANTests
    {
        /// <summary>
        /// This key under HKEY_CURRENT_USER is what InitialWWAN looks for to decide whether the
        /// broadband tool is installed.
        /// </summary>
        const string ToolKey = @"Software\Lenovo\MobileBroadbandConnect";

        [Fact]
        public void SendWithoutBroadbandToolSetsNoProviderAndCloses()
        {
            Ui.Run(() =>
            {
                Registry.CurrentUser.CreateSubKey("Software");
                // With the tool's key absent, Send takes the no-provider path.
                TestEnv.DeleteKey(Registry.CurrentUser, ToolKey);

                var form = new InitialWWAN();
                Ui.Click(form, "btSend");

                Assert.Equal("1", Environment.GetEnvironmentVariable("NOPROVIDER"));
                Assert.True(form.IsDisposed);
            });
        }

        [Fact]
        public void SendStartsInstalledBroadbandToolAndCancelStartsTheService()
        {
            Ui.Run(() =>
            {
                // Mono checks the literal file name, runs the slash path and passes the working
                // directory with its last backslash.
                string tool = Path.Combine(TestEnv.Root, "C:/Program Files/Lenovo/Mobile Broadband Connect");
                Directory.CreateDirectory(tool);
                // The folder with a trailing backslash is where the launched program runs and
                // writes wananc.log.
                Directory.CreateDirectory(tool + "\\");
                string standIn = Path.Combine(TestEnv.Stubs, "Wananc.exe");
                File.Copy(standIn, Path.Combine(tool, "Wananc.exe"), true);
                // The same executable is placed at both paths that the comment above describes.
                File.Copy(standIn, @"C:\Program Files\Lenovo\Mobile Broadband Connect\Wananc.exe", true);
                Registry.CurrentUser.CreateSubKey(ToolKey);
                try
                {
                    var form = new InitialWWAN();
                    int starts = TestEnv.ServiceStarts(0);
                    Ui.Click(form, "btSend");

                    Assert.Equal("0", Environment.GetEnvironmentVariable("NOPROVIDER"));
                    // When the tool is found, Send leaves the screen open and sets NOPROVIDER to
                    // 0.
                    Assert.False(form.IsDisposed);
                    string log = Path.Combine(tool + "\\", "wananc.log");
                    Assert.True(Ui.PumpUntil(() => File.Exists(log)));
                    // The log shows that the launched program inherited NOPROVIDER=0 from the
                    // screen's environment.
                    Assert.Contains("NOPROVIDER=0", File.ReadAllText(log));

                    Ui.Click(form, "CancelButton");
                    // Cancel on InitialWWAN starts the service once.
                    Assert.Equal(starts + 1, TestEnv.ServiceStarts(starts + 1));
                }
                finally
                {
                    // The key is removed even on failure, so later tests see no tool installed.
                    TestEnv.DeleteKey(Registry.CurrentUser, ToolKey);
                }
            });
        }
    }
}
