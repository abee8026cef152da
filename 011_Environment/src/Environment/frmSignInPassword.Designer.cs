using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using MultiLan;
namespace Environment
{
    [DesignerGenerated()]
    public class frmSignInPassword : Form
    {
        private IContainer _components;
        private Label _headerLabel;
        private Button _okButton;
        private TextBox _passwordBox;
        private Label _promptLabel;
        private LinkLabel _helpLink;
        private Panel _passwordPanel;
        private PictureBox _revealPictureBox;
        public string pass;
        private string _email;

        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if ((disposing) && (_components is object))
                {
                    _components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        public frmSignInPassword(string email)
        {
            Load += frmSignInPassword_Load;
            pass = "";
            _email = "";
            InitializeComponent();
            _email = email;
            _revealPictureBox.Image = (Image)ResourceImages.ManifestBitmap01();
        }

        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(frmSignInPassword));
            HeaderLabel(new Label());
            OkButton(new Button());
            PasswordBox(new TextBox());
            PromptLabel(new Label());
            HelpLink(new LinkLabel());
            PasswordPanel(new Panel());
            RevealPictureBox(new PictureBox());
            _passwordPanel.SuspendLayout();
            ((ISupportInitialize)_revealPictureBox).BeginInit();
            SuspendLayout();
            _headerLabel.AutoSize = true;
            _headerLabel.Location = new Point(19, 9);
            _headerLabel.Name = "lblSignInDescription";
            _headerLabel.Size = new Size(203, 26);
            _headerLabel.TabIndex = 34;
            _headerLabel.Text = "lblSignInDescription";
            _okButton.DialogResult = DialogResult.OK;
            _okButton.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
            _okButton.Location = new Point(275, 176);
            _okButton.Name = "btnSignIn";
            _okButton.Size = new Size(115, 25);
            _okButton.TabIndex = 33;
            _okButton.Text = "Sign In";
            _okButton.UseVisualStyleBackColor = true;
            _passwordBox.BorderStyle = BorderStyle.None;
            _passwordBox.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            _passwordBox.Location = new Point(3, 5);
            _passwordBox.Name = "txtPassword";
            _passwordBox.PasswordChar = '*';
            _passwordBox.Size = new Size(360, 13);
            _passwordBox.TabIndex = 32;
            _passwordBox.UseSystemPasswordChar = true;
            _promptLabel.AutoSize = true;
            _promptLabel.Location = new Point(19, 73);
            _promptLabel.Name = "lblPassword";
            _promptLabel.Size = new Size(53, 13);
            _promptLabel.TabIndex = 31;
            _promptLabel.Text = "Password";
            _helpLink.AutoSize = true;
            _helpLink.Location = new Point(22, 132);
            _helpLink.Name = "lblForgotPassword";
            _helpLink.Size = new Size(104, 13);
            _helpLink.TabIndex = 35;
            _helpLink.TabStop = true;
            _helpLink.Text = "Forgot your password ?";
            _passwordPanel.BackColor = SystemColors.Window;
            _passwordPanel.BorderStyle = BorderStyle.FixedSingle;
            _passwordPanel.Controls.Add(_revealPictureBox);
            _passwordPanel.Controls.Add(_passwordBox);
            _passwordPanel.Location = new Point(22, 89);
            _passwordPanel.Name = "pnlPassword";
            _passwordPanel.Size = new Size(368, 24);
            _passwordPanel.TabIndex = 37;
            _revealPictureBox.BackColor = SystemColors.Window;
            _revealPictureBox.Cursor = Cursors.Hand;
            _revealPictureBox.Location = new Point(343, 3);
            _revealPictureBox.Name = "EyeBtn";
            _revealPictureBox.Size = new Size(16, 16);
            _revealPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            _revealPictureBox.TabIndex = 0;
            _revealPictureBox.TabStop = false;
            AcceptButton = _okButton;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(407, 213);
            Controls.Add(_passwordPanel);
            Controls.Add(_helpLink);
            Controls.Add(_headerLabel);
            Controls.Add(_okButton);
            Controls.Add(_promptLabel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmSignInPassword";
            Text = "Cloud Authentication";
            _passwordPanel.ResumeLayout(false);
            _passwordPanel.PerformLayout();
            ((ISupportInitialize)_revealPictureBox).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        internal virtual Label HeaderLabel()
        {
            return _headerLabel;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void HeaderLabel(Label value)
        {
            EventHandler handler = HeaderLabel_Click;
            Label withEventsField = _headerLabel;
            if (withEventsField != null)
            {
                withEventsField.Click -= handler;
            }

            _headerLabel = value;
            withEventsField = _headerLabel;
            if (withEventsField != null)
            {
                withEventsField.Click += handler;
            }
        }

        internal virtual Button OkButton()
        {
            return _okButton;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void OkButton(Button value)
        {
            EventHandler handler = OkButton_Click;
            Button withEventsField = _okButton;
            if (withEventsField != null)
            {
                withEventsField.Click -= handler;
            }

            _okButton = value;
            withEventsField = _okButton;
            if (withEventsField != null)
            {
                withEventsField.Click += handler;
            }
        }

        internal virtual TextBox PasswordBox()
        {
            return _passwordBox;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void PasswordBox(TextBox value)
        {
            EventHandler handler = PasswordBox_TextChanged;
            TextBox withEventsField = _passwordBox;
            if (withEventsField != null)
            {
                withEventsField.TextChanged -= handler;
            }

            _passwordBox = value;
            withEventsField = _passwordBox;
            if (withEventsField != null)
            {
                withEventsField.TextChanged += handler;
            }
        }

        internal virtual Label PromptLabel()
        {
            return _promptLabel;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void PromptLabel(Label value)
        {
            _promptLabel = value;
        }

        internal virtual LinkLabel HelpLink()
        {
            return _helpLink;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void HelpLink(LinkLabel value)
        {
            LinkLabelLinkClickedEventHandler handler = HelpLink_LinkClicked;
            LinkLabel withEventsField = _helpLink;
            if (withEventsField != null)
            {
                withEventsField.LinkClicked -= handler;
            }

            _helpLink = value;
            withEventsField = _helpLink;
            if (withEventsField != null)
            {
                withEventsField.LinkClicked += handler;
            }
        }

        internal virtual Panel PasswordPanel()
        {
            return _passwordPanel;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void PasswordPanel(Panel value)
        {
            _passwordPanel = value;
        }

        internal virtual PictureBox RevealPictureBox()
        {
            return _revealPictureBox;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void RevealPictureBox(PictureBox value)
        {
            EventHandler handler = RevealPictureBox_Click;
            PictureBox withEventsField = _revealPictureBox;
            if (withEventsField != null)
            {
                withEventsField.Click -= handler;
            }

            _revealPictureBox = value;
            withEventsField = _revealPictureBox;
            if (withEventsField != null)
            {
                withEventsField.Click += handler;
            }
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            pass = PasswordBox().Text.Trim();
            if (string.IsNullOrEmpty(pass))
            {
                MessageBox.Show(TranslationHelper.GetTranslator().Translate("Please input your password/PIN"), TranslationHelper.GetTranslator().Translate("Token issue"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                DialogResult = DialogResult.None;
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void PasswordBox_TextChanged(object sender, EventArgs e)
        {
            string txtpassword = PasswordBox().Text.Trim();
            OkButton().Enabled = !string.IsNullOrEmpty(txtpassword);
        }

        private void frmSignInPassword_Load(object sender, EventArgs e)
        {
            Icon = ResourceConfigurator.WinIcon;
            Text = TranslationHelper.GetTranslator().Translate("Sign in");
            OkButton().Enabled = false;
            OkButton().Text = TranslationHelper.GetTranslator().Translate("Sign in");
            PromptLabel().Text = TranslationHelper.GetTranslator().Translate("Password");
            HelpLink().Text = TranslationHelper.GetTranslator().Translate("Forgot your password ?");
            if (string.IsNullOrEmpty(_email))
            {
                HeaderLabel().Text = " " + TranslationHelper.GetTranslator().Translate("Enter your password to");
            }
            else
            {
                HeaderLabel().Text = TranslationHelper.GetTranslator().Translate("Signing in as:") + " " + _email + " " + TranslationHelper.GetTranslator().Translate("Enter your password to");
            }

            _revealPictureBox.Cursor = Cursors.Hand;
            _revealPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            _revealPictureBox.Dock = DockStyle.Right;
            _passwordBox.Margin = new Padding(5, 5, 32, 5);
            _passwordBox.WordWrap = false;
            _passwordBox.ScrollBars = ScrollBars.None;
            _passwordBox.PasswordChar = '\0';
            _passwordBox.UseSystemPasswordChar = true;
        }

        private void RevealPictureBox_Click(object sender, EventArgs e)
        {
            if (_passwordBox.UseSystemPasswordChar)
            {
                _revealPictureBox.Image = (Image)ResourceImages.ManifestBitmap02();
            }
            else
            {
                _revealPictureBox.Image = (Image)ResourceImages.ManifestBitmap01();
            }

            _passwordBox.UseSystemPasswordChar = !_passwordBox.UseSystemPasswordChar;
        }

        private void HelpLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var processInfo = new ProcessStartInfo() { FileName = "https://invite.example/", UseShellExecute = true };
            Process.Start(processInfo);
        }

        private void HeaderLabel_Click(object sender, EventArgs e)
        {
        }
    }
}
