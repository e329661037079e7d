using System;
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
                var form = new FirstAuth();
                var submit = Ui.Get<System.Windows.Forms.Button>(form, "SubmitButton");
                var error = Ui.Get<System.Windows.Forms.Label>(form, "ErrorBox");

                Ui.Type(form, "CreateLockPhrase", "open sesame");
                Ui.Type(form, "ConfirmLockPhrase", "open sesam");
                Assert.False(submit.Enabled);

                Ui.Type(form, "CreateLockPhrase", "open sesam ");
                Ui.Type(form, "ConfirmLockPhrase", "open sesam ");
                Assert.Equal(form.Controls["labelLeadingSpaces"].Text, error.Text);
                Assert.False(submit.Enabled);

                Ui.Type(form, "CreateLockPhrase", "open-sesame");
                Ui.Type(form, "ConfirmLockPhrase", "open-sesame");
                Assert.True(submit.Enabled);
                Ui.Click(form, "SubmitButton");
                Assert.Equal(form.Controls["labelCharInvalid"].Text, error.Text);
                Assert.False(form.IsDisposed);
            });
        }
    }

    public class InitialWWANTests
    {
        [Fact]
        public void SendWithoutBroadbandToolSetsNoProviderAndCloses()
        {
            Ui.Run(() =>
            {
                Registry.CurrentUser.CreateSubKey("Software");
                TestEnv.DeleteKey(Registry.CurrentUser, @"Software\Lenovo\MobileBroadbandConnect");
                Environment.SetEnvironmentVariable("NOPROVIDER", null);

                var form = new InitialWWAN();
                Ui.Click(form, "btSend");

                Assert.Equal("1", Environment.GetEnvironmentVariable("NOPROVIDER"));
                Assert.True(form.IsDisposed);
            });
        }
    }
}
