namespace SolroLor
{
    partial class SendMessage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SendMessage));
            this.btSend = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.CancelButton = new System.Windows.Forms.Button();
            this.FailText = new System.Windows.Forms.Label();
            this.Papentry = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.ForgotLockPhrase = new System.Windows.Forms.Button();
            this.FailCount = new System.Windows.Forms.Label();
            this.labelError = new System.Windows.Forms.Label();
            this.labelEmptyLP = new System.Windows.Forms.Label();
            this.labelLPwrong = new System.Windows.Forms.Label();
            this.labelAttempPrompt = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btSend
            // 
            resources.ApplyResources(this.btSend, "btSend");
            this.btSend.Name = "btSend";
            this.btSend.UseVisualStyleBackColor = true;
            this.btSend.Click += new System.EventHandler(this.btSend_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // CancelButton
            // 
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.CancelButton, "CancelButton");
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.UseVisualStyleBackColor = true;
            this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // FailText
            // 
            resources.ApplyResources(this.FailText, "FailText");
            this.FailText.ForeColor = System.Drawing.Color.Red;
            this.FailText.MaximumSize = new System.Drawing.Size(500, 500);
            this.FailText.Name = "FailText";
            // 
            // Papentry
            // 
            this.Papentry.AcceptsReturn = true;
            this.Papentry.AcceptsTab = true;
            resources.ApplyResources(this.Papentry, "Papentry");
            this.Papentry.Name = "Papentry";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label6.Name = "label6";
            // 
            // ForgotLockPhrase
            // 
            resources.ApplyResources(this.ForgotLockPhrase, "ForgotLockPhrase");
            this.ForgotLockPhrase.Name = "ForgotLockPhrase";
            this.ForgotLockPhrase.UseVisualStyleBackColor = true;
            this.ForgotLockPhrase.Click += new System.EventHandler(this.ForgotLockPhrase_Click);
            // 
            // FailCount
            // 
            resources.ApplyResources(this.FailCount, "FailCount");
            this.FailCount.ForeColor = System.Drawing.Color.Red;
            this.FailCount.MaximumSize = new System.Drawing.Size(500, 500);
            this.FailCount.Name = "FailCount";
            // 
            // labelError
            // 
            resources.ApplyResources(this.labelError, "labelError");
            this.labelError.Name = "labelError";
            // 
            // labelEmptyLP
            // 
            resources.ApplyResources(this.labelEmptyLP, "labelEmptyLP");
            this.labelEmptyLP.Name = "labelEmptyLP";
            // 
            // labelLPwrong
            // 
            resources.ApplyResources(this.labelLPwrong, "labelLPwrong");
            this.labelLPwrong.Name = "labelLPwrong";
            // 
            // labelAttempPrompt
            // 
            resources.ApplyResources(this.labelAttempPrompt, "labelAttempPrompt");
            this.labelAttempPrompt.Name = "labelAttempPrompt";
            // 
            // SendMessage
            // 
            this.AcceptButton = this.btSend;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelAttempPrompt);
            this.Controls.Add(this.labelLPwrong);
            this.Controls.Add(this.labelEmptyLP);
            this.Controls.Add(this.labelError);
            this.Controls.Add(this.FailCount);
            this.Controls.Add(this.ForgotLockPhrase);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.Papentry);
            this.Controls.Add(this.FailText);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btSend);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "SendMessage";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.SendMessage_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btSend;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button CancelButton;
        private System.Windows.Forms.Label FailText;
        private System.Windows.Forms.TextBox Papentry;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button ForgotLockPhrase;
        private System.Windows.Forms.Label FailCount;
        private System.Windows.Forms.Label labelError;
        private System.Windows.Forms.Label labelEmptyLP;
        private System.Windows.Forms.Label labelLPwrong;
        private System.Windows.Forms.Label labelAttempPrompt;
    }
}
