/*
 * Runs a fixed-size dialog that asks for a new lock phrase twice and passes it to the native
 * smslock library. Each keystroke in either box runs LockPhrase_TextChanged, which enables Submit
 * only for equal, non-empty entries with no space at either end. SubmitButton_Click checks the
 * characters, sends the quote-stripped SELFNUMSAVE number, then the lowercased phrase, and sets
 * contineNextWindow before closing. A close without that flag, including Cancel, makes
 * FirstAuth_FormClosing exit the application; Cancel first starts the SolroLor Service and
 * releases the named mutex.
 */
using System;
using System.ComponentModel;
using Phoenix.Utils;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace SolroLor
{
    public class FirstAuth : Form
    {
        private IContainer components;
        private Button SubmitButton;
        private Label label1;
        private Button CancelButton;
        private Label label2;
        private TextBox CreateLockPhrase;
        private Label label3;
        private Label label4;
        private TextBox ConfirmLockPhrase;
        private Label ErrorBox;
        private Label label6;
        private Label labelErrorNotMatch;
        private Label labelCharInvalid;
        private Label labelSetSIMFailed;
        private Label labelLockPhraseInvalid;
        private Label labelLeadingSpaces;
        /// <summary>
        /// Set only after both native calls return 0; FirstAuth_FormClosing reads it to choose
        /// between a plain close and exiting the application.
        /// </summary>
        private bool contineNextWindow;
        private String mutexName = "SMSAppMutex";
        private Mutex mutex;

        private byte[] NULL2;
        /// <summary>
        /// Holds SELFNUMSAVE with every double quote removed; stays empty if reading the variable
        /// throws.
        /// </summary>
        private String selfnumsave = "";

        /// <summary>
        /// Both calls pass an operation code, 0, a string with its length, and NULL2 in all ten
        /// array slots; a return of 0 counts as success.
        /// </summary>
        [DllImport("smslock.dll", EntryPoint = "StartPTL", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern uint StartPTL(int opcode, int setstatus, string string1, int sizestr,
            [MarshalAs(UnmanagedType.LPArray)] byte[] out1, [MarshalAs(UnmanagedType.LPArray)] byte[] out2, [MarshalAs(UnmanagedType.LPArray)] byte[] out3, [MarshalAs(UnmanagedType.LPArray)] byte[] out4, [MarshalAs(UnmanagedType.LPArray)] byte[] out5, [MarshalAs(UnmanagedType.LPArray)] byte[] out6, [MarshalAs(UnmanagedType.LPArray)] byte[] out7, [MarshalAs(UnmanagedType.LPArray)] byte[] out8, [MarshalAs(UnmanagedType.LPArray)] byte[] out9, [MarshalAs(UnmanagedType.LPArray)] byte[] out10); 

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FirstAuth));
            this.SubmitButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.CancelButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.CreateLockPhrase = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.ConfirmLockPhrase = new System.Windows.Forms.TextBox();
            this.ErrorBox = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.labelErrorNotMatch = new System.Windows.Forms.Label();
            this.labelCharInvalid = new System.Windows.Forms.Label();
            this.labelSetSIMFailed = new System.Windows.Forms.Label();
            this.labelLockPhraseInvalid = new System.Windows.Forms.Label();
            this.labelLeadingSpaces = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // SubmitButton
            // 
            resources.ApplyResources(this.SubmitButton, "SubmitButton");
            this.SubmitButton.Name = "SubmitButton";
            this.SubmitButton.UseVisualStyleBackColor = true;
            this.SubmitButton.Click += new System.EventHandler(this.SubmitButton_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // CancelButton
            // 
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.CancelButton, "CancelButton");
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.UseVisualStyleBackColor = true;
            this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // CreateLockPhrase
            // 
            resources.ApplyResources(this.CreateLockPhrase, "CreateLockPhrase");
            this.CreateLockPhrase.Name = "CreateLockPhrase";
            this.CreateLockPhrase.TextChanged += new System.EventHandler(this.LockPhrase_TextChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // ConfirmLockPhrase
            // 
            resources.ApplyResources(this.ConfirmLockPhrase, "ConfirmLockPhrase");
            this.ConfirmLockPhrase.Name = "ConfirmLockPhrase";
            this.ConfirmLockPhrase.TextChanged += new System.EventHandler(this.LockPhrase_TextChanged);
            // 
            // ErrorBox
            // 
            resources.ApplyResources(this.ErrorBox, "ErrorBox");
            this.ErrorBox.ForeColor = System.Drawing.Color.Red;
            this.ErrorBox.Name = "ErrorBox";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label6.Name = "label6";
            // 
            // labelErrorNotMatch
            // 
            resources.ApplyResources(this.labelErrorNotMatch, "labelErrorNotMatch");
            this.labelErrorNotMatch.Name = "labelErrorNotMatch";
            // 
            // labelCharInvalid
            // 
            resources.ApplyResources(this.labelCharInvalid, "labelCharInvalid");
            this.labelCharInvalid.Name = "labelCharInvalid";
            // 
            // labelSetSIMFailed
            // 
            resources.ApplyResources(this.labelSetSIMFailed, "labelSetSIMFailed");
            this.labelSetSIMFailed.Name = "labelSetSIMFailed";
            // 
            // labelLockPhraseInvalid
            // 
            resources.ApplyResources(this.labelLockPhraseInvalid, "labelLockPhraseInvalid");
            this.labelLockPhraseInvalid.Name = "labelLockPhraseInvalid";
            // 
            // labelLeadingSpaces
            // 
            resources.ApplyResources(this.labelLeadingSpaces, "labelLeadingSpaces");
            this.labelLeadingSpaces.Name = "labelLeadingSpaces";
            // 
            // FirstAuth
            // 
            this.AcceptButton = this.SubmitButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelLeadingSpaces);
            this.Controls.Add(this.labelLockPhraseInvalid);
            this.Controls.Add(this.labelSetSIMFailed);
            this.Controls.Add(this.labelCharInvalid);
            this.Controls.Add(this.labelErrorNotMatch);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.ErrorBox);
            this.Controls.Add(this.ConfirmLockPhrase);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.CreateLockPhrase);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.SubmitButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "FirstAuth";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.FirstAuth_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FirstAuth_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public FirstAuth()
        {
            InitializeComponent();

            // Strip quote characters from the Self Number
            String selfNum = "";
            try {
                selfNum = Environment.GetEnvironmentVariable("SELFNUMSAVE");
                Log.WriteLog(LogLevel.Debug, "FirstAuth: " + selfNum);
                // If SELFNUMSAVE is unset, selfNum is null and Length throws, which is logged
                // below and leaves selfnumsave empty. A value of 12 wrapped in quotes becomes 12.
                for (int i = 0; i < selfNum.Length; i++) {
                    if (selfNum[i] != '"') {
                        selfnumsave = selfnumsave + selfNum[i];
                    }
                }
            } catch (Exception e)
            {
                Log.WriteLog(LogLevel.Debug, "Exception caught in FirstAuth constructor: ", e);
            }

            ErrorBox.Text = "";

            // Submit stays disabled until LockPhrase_TextChanged sees equal, non-empty entries with
            // no space at either end.
            SubmitButton.Enabled = false;
            this.Show();
        }

        // Validates phrase
        private void SubmitButton_Click(object sender, EventArgs e)
        {
            if (CreateLockPhrase.Text != ConfirmLockPhrase.Text)
            {
                ErrorBox.Text = labelErrorNotMatch.Text;
                return;
            }

            // Only ASCII letters, digits, space and semicolon pass; for example "pass-1" stops at
            // the hyphen and shows labelCharInvalid before any library call.
            for (int i = 0; i < CreateLockPhrase.Text.Length; i++)
            {
                char c = CreateLockPhrase.Text[i];

                if (c >= 'a' && c <= 'z')
                    continue;
                if (c >= 'A' && c <= 'Z')
                    continue;
                if (c >= '0' && c <= '9')
                    continue;

                switch (c)
                {
                    case ' ':
                        continue;
                    case ';':
                        continue;

                    default:
                        ErrorBox.Text = labelCharInvalid.Text;
                        return;
                }
            }
            ErrorBox.Text = "";

            // Set SIM plus phone number
            uint uRet2 = StartPTL(18, 0, selfnumsave, selfnumsave.Length, NULL2, NULL2, NULL2, NULL2, NULL2, NULL2, NULL2, NULL2, NULL2, NULL2);
            // A failure here shows its message and stops before the phrase is stored.
            if (uRet2 != 0)
            {
                ErrorBox.Text = labelSetSIMFailed.Text;
                return;
            }

            // Set the password
            uint uRet = StartPTL(17, 0, CreateLockPhrase.Text.ToLower(), CreateLockPhrase.Text.ToLower().Length, NULL2, NULL2, NULL2, NULL2, NULL2, NULL2, NULL2, NULL2, NULL2, NULL2);
            // The phrase is checked in its typed case but sent lowercased, so "Red Cat" goes out
            // as "red cat" with length 7; a nonzero return leaves contineNextWindow false.
            if (uRet != 0)
            {
                ErrorBox.Text = labelLockPhraseInvalid.Text;
                return;
            }

            // Setting the flag before Close lets FirstAuth_FormClosing skip Application.Exit.
            contineNextWindow = true;
            this.Close();
        }

        private void LockPhrase_TextChanged(object sender, EventArgs e)
        {
            // A mismatch disables Submit but leaves any earlier ErrorBox text in place.
            if (CreateLockPhrase.Text != ConfirmLockPhrase.Text)
            {
                SubmitButton.Enabled = false;
            }
            else
            {
                // Equal empty entries change neither Submit nor ErrorBox.
                if (CreateLockPhrase.Text != "" && ConfirmLockPhrase.Text != "")
                {
                    // A space at either end shows labelLeadingSpaces and beeps without enabling
                    // Submit; " abc" and "abc " are rejected, while "a b" passes.
                    if (CreateLockPhrase.Text[0] == ' ' || CreateLockPhrase.Text.Substring(CreateLockPhrase.Text.Length - 1, 1) == " ")
                    {
                        ErrorBox.Text = labelLeadingSpaces.Text;
                        Console.Beep();
                    }
                    else
                    {
                        ErrorBox.Text = "";
                        SubmitButton.Enabled = true;
                    }
                }
            }
            this.Update();
        }

        private void FirstAuth_Load(object sender, EventArgs e)
        {

        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            // Start the SolroLor Service
            ProcessStartInfo startInfo = new ProcessStartInfo("net.exe");
            // net.exe runs hidden and is not waited on, so the mutex is released whether or not
            // the service starts.
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.CreateNoWindow = true;
            startInfo.Arguments = "start \"SolroLor Service\"";
            Process.Start(startInfo);

            //Release the mutex lock
            try
            {
                // Opens the mutex by name and releases it; any exception, such as the name not
                // existing, is logged and the form still closes.
                using (mutex = Mutex.OpenExisting(mutexName))
                    mutex.ReleaseMutex();
            }
            catch (Exception ex)
            {
                Log.WriteLog(LogLevel.Debug, "Exception caught: ", ex);
            }
            this.Close();
        }

        private void FirstAuth_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel, the title-bar close button, or closing after a failed submit all arrive here
            // with the flag false and exit the application.
            if (contineNextWindow == false)
            {
                // Application.Exit raises FormClosing on this form again, and Mono's does not
                // guard against that, so this handler runs once.
                this.FormClosing -= new System.Windows.Forms.FormClosingEventHandler(this.FirstAuth_FormClosing);
                Application.Exit();
            }
        }
    }
}
