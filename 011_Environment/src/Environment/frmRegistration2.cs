/*
 * Shows a Revit add-in's license status dialog, built from a license state snapshot and the Revit
 * UI application passed to the constructor. When the form loads, it translates every caption and
 * then fills the status, date and email fields, colouring them by whether the license is
 * activated, on trial, cancelled or missing. The buttons and links open other dialogs, sign the
 * user in or out through the license library, start a helper executable or a browser page, and
 * save checkbox choices to the registry. The _loginSuccess flag and licenseState are shared by the
 * load code and the sign-in handler. Both are re-read after a sign-in or sign-out so that the
 * fields can be redrawn.
 */
using Autodesk.Revit.UI;
using CheckMulti;
using license;
using Microsoft.VisualBasic.CompilerServices;
using MultiLan;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using WindowLocationProviderNS;

namespace Environment
{
    [DesignerGenerated]
    public class frmRegistration2 : Form
    {
        /// <summary>
        /// Holds designer components such as RefreshTimer so that Dispose can release them
        /// together.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Backing fields for the controls whose property setters attach event handlers; the
        /// controls themselves are created in InitializeComponent.
        /// </summary>
        private System.Windows.Forms.Button _renewButton;
        private System.Windows.Forms.Button _signInButton;
        private System.Windows.Forms.Button _closeButton;
        private System.Windows.Forms.Button _btnContinue;
        private System.Windows.Forms.LinkLabel _supportLink;
        private System.Windows.Forms.Button _launchButton;
        private System.Windows.Forms.LinkLabel _agreementLink;
        private System.Windows.Forms.CheckBox _notifyCheckBox;
        private System.Windows.Forms.LinkLabel _purchaseLink;
        private System.Windows.Forms.Button _settingsButton;

        /// <summary>
        /// The license snapshot the dialog displays. SignInButton_Click replaces it with a fresh
        /// one after signing in or out.
        /// </summary>
        private license.License.ExportState licenseState;

        private bool _initialized = true;

        private UIApplication uiApp;

        /// <summary>
        /// Whether the user counts as signed in. It picks the load path and the Sign In / Get new
        /// license caption, and is exposed through Is_Login.
        /// </summary>
        private bool _loginSuccess;

        public frmRegistration2(license.License.ExportState st, UIApplication uiapp)
        {
            // Both Load handlers are attached before InitializeComponent, so they run whenever the
            // form is first shown.
            this.Load += new System.EventHandler(this.frmRegistration2_Load);
            this.Load += new System.EventHandler(this.frmRegistration2_Load2);
            this._initialized = true;
            this.uiApp = uiapp;
            // The designer assignments go through the property setters below, and those setters
            // are what attach the Click and LinkClicked handlers.
            this.InitializeComponent();
            this.licenseState = st;
            // Until an update check has run, sign-in is inferred from a non-empty email in the
            // snapshot. After a check, the snapshot's own login flag is used instead.
            if (!SharedState.isUpdateChecked)
                this._loginSuccess = !string.IsNullOrEmpty(this.licenseState.email);
            else
                this._loginSuccess = this.licenseState.login;
            // The update button only appears when a shared update flag says an update is required.
            this.LaunchButton.Visible = SharedState.isUpdateRequired;
        }

        /// <summary>
        /// The 'Dispose' procedure overrides the original one to clean up any resources used by the 'frmRegistration2' component.
        /// </summary>
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            // base.Dispose sits in finally so that the form's own resources are released even if
            // disposing the components throws.
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Required by the Windows Form Designer.
        /// It must be modified using the Windows Form Designer.
        /// Do not modify it using the code editor.
        /// </summary>
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.RefreshTimer = new System.Windows.Forms.Timer(this.components);
            this.LicenseStatusBox = new System.Windows.Forms.TextBox();
            this.LicenseKeyBox = new System.Windows.Forms.TextBox();
            this.LicenseKeyLabel = new System.Windows.Forms.Label();
            this.RenewButton = new System.Windows.Forms.Button();
            this.SignInButton = new System.Windows.Forms.Button();
            this.StatusLabel = new System.Windows.Forms.Label();
            this.FooterSeparator = new System.Windows.Forms.GroupBox();
            this.CloseButton = new System.Windows.Forms.Button();
            this.NoticeLabel = new System.Windows.Forms.Label();
            this.btnContinue = new System.Windows.Forms.Button();
            this.SupportLink = new System.Windows.Forms.LinkLabel();
            this.CopyrightLabel = new System.Windows.Forms.Label();
            this.EmailLabel = new System.Windows.Forms.Label();
            this.EmailBox = new System.Windows.Forms.TextBox();
            this.LaunchButton = new System.Windows.Forms.Button();
            this.DebugLabel = new System.Windows.Forms.Label();
            this.AutoRenewCheckBox = new System.Windows.Forms.CheckBox();
            this.AgreementLink = new System.Windows.Forms.LinkLabel();
            this.WarningLabel = new System.Windows.Forms.Label();
            this.NotifyLabel = new System.Windows.Forms.Label();
            this.NotifyCheckBox = new System.Windows.Forms.CheckBox();
            this.PurchaseLink = new System.Windows.Forms.LinkLabel();
            this.SettingsButton = new System.Windows.Forms.Button();
            base.SuspendLayout();
            this.RefreshTimer.Interval = 2000;
            this.LicenseStatusBox.Font = new System.Drawing.Font("Arial", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            LicenseStatusBox.Location = new Point(139, 9);
            LicenseStatusBox.Name = "Text1";
            LicenseStatusBox.ReadOnly = true;
            LicenseStatusBox.Size = new Size(244, 20);
            LicenseStatusBox.TabIndex = 10;
            LicenseKeyBox.Font = new System.Drawing.Font("Arial", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            LicenseKeyBox.Location = new Point(139, 116);
            LicenseKeyBox.Name = "txteEmail";
            LicenseKeyBox.ReadOnly = true;
            LicenseKeyBox.Size = new Size(244, 20);
            LicenseKeyBox.TabIndex = 0;
            LicenseKeyLabel.AutoSize = true;
            LicenseKeyLabel.Font = new System.Drawing.Font("Arial", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            LicenseKeyLabel.Location = new Point(5, 119);
            LicenseKeyLabel.Name = "lblDate";
            LicenseKeyLabel.Size = new Size(42, 13);
            LicenseKeyLabel.TabIndex = 2;
            LicenseKeyLabel.Text = "Email";
            RenewButton.Font = new System.Drawing.Font("Arial", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            RenewButton.Location = new Point(405, 43);
            RenewButton.Name = "btnCode";
            RenewButton.Size = new Size(115, 25);
            RenewButton.TabIndex = 4;
            RenewButton.Text = "Request Code";
            RenewButton.UseVisualStyleBackColor = true;
            SignInButton.Font = new System.Drawing.Font("Arial", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            SignInButton.Location = new Point(405, 7);
            SignInButton.Name = "btnLogin";
            SignInButton.Size = new Size(115, 25);
            SignInButton.TabIndex = 5;
            SignInButton.Text = "Sign In";
            SignInButton.UseVisualStyleBackColor = true;
            StatusLabel.Font = new System.Drawing.Font("Arial", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            StatusLabel.Location = new Point(5, 12);
            StatusLabel.Name = "lblMessage";
            StatusLabel.Size = new Size(100, 22);
            StatusLabel.TabIndex = 11;
            StatusLabel.Text = "Project 11.Toposolid Creator";
            FooterSeparator.Location = new Point(-2, 250);
            FooterSeparator.Name = "grbAgreement";
            FooterSeparator.Size = new Size(509, 10);
            FooterSeparator.TabIndex = 22;
            FooterSeparator.TabStop = false;
            CloseButton.Font = new System.Drawing.Font("Arial", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            CloseButton.Location = new Point(405, 269);
            CloseButton.Name = "DeclinButton";
            CloseButton.Size = new Size(115, 25);
            CloseButton.TabIndex = 24;
            CloseButton.Text = "Exit";
            CloseButton.UseVisualStyleBackColor = true;
            NoticeLabel.AutoSize = true;
            NoticeLabel.Font = new System.Drawing.Font("Arial", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            NoticeLabel.Location = new Point(23, 207);
            NoticeLabel.Name = "lblAgreement";
            NoticeLabel.Size = new Size(338, 13);
            NoticeLabel.TabIndex = 25;
            NoticeLabel.Text = "By downloading and using the software, you agree to the terms of";
            btnContinue.Font = new System.Drawing.Font("Arial", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            btnContinue.Location = new Point(139, 77);
            btnContinue.Name = "btnContinue";
            btnContinue.Size = new Size(244, 24);
            btnContinue.TabIndex = 26;
            btnContinue.Text = "License Activation";
            btnContinue.UseVisualStyleBackColor = true;
            SupportLink.AutoSize = true;
            SupportLink.Location = new Point(405, 208);
            SupportLink.Name = "lblSaveCode";
            SupportLink.Size = new Size(104, 13);
            SupportLink.TabIndex = 27;
            SupportLink.TabStop = true;
            SupportLink.Text = "Record activation ID";
            CopyrightLabel.AutoSize = true;
            CopyrightLabel.Font = new System.Drawing.Font("Arial", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            CopyrightLabel.Location = new Point(23, 234);
            CopyrightLabel.Name = "lblDayRest";
            CopyrightLabel.Size = new Size(278, 13);
            CopyrightLabel.TabIndex = 28;
            CopyrightLabel.Text = "MelvoNo.Ru, {0}";
            EmailLabel.AutoSize = true;
            EmailLabel.Font = new System.Drawing.Font("Arial", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            EmailLabel.Location = new Point(5, 47);
            EmailLabel.Name = "lblName";
            EmailLabel.Size = new Size(77, 13);
            EmailLabel.TabIndex = 30;
            EmailLabel.Text = "First Name:";
            EmailBox.Font = new System.Drawing.Font("Arial", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            EmailBox.Location = new Point(139, 44);
            EmailBox.Name = "txtFirstName";
            EmailBox.ReadOnly = true;
            EmailBox.Size = new Size(244, 20);
            EmailBox.TabIndex = 29;
            LaunchButton.BackColor = Color.Red;
            LaunchButton.Font = new System.Drawing.Font("Arial", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            LaunchButton.Location = new Point(405, 114);
            LaunchButton.Name = "btnAgreement";
            LaunchButton.Size = new Size(115, 25);
            LaunchButton.TabIndex = 32;
            LaunchButton.Text = "I Accept";
            LaunchButton.UseVisualStyleBackColor = false;
            DebugLabel.AutoSize = true;
            DebugLabel.Location = new Point(5, 180);
            DebugLabel.Name = "lblAgreement";
            DebugLabel.Size = new Size(105, 13);
            DebugLabel.TabIndex = 34;
            DebugLabel.Text = "Specing license file";
            AutoRenewCheckBox.AutoSize = true;
            AutoRenewCheckBox.Location = new Point(139, 179);
            AutoRenewCheckBox.Name = "chkAgreement";
            AutoRenewCheckBox.Size = new Size(15, 14);
            AutoRenewCheckBox.TabIndex = 33;
            AutoRenewCheckBox.UseVisualStyleBackColor = true;
            AgreementLink.Font = new System.Drawing.Font("Arial", 8.25f);
            AgreementLink.ForeColor = Color.Gray;
            AgreementLink.LinkColor = Color.Gray;
            AgreementLink.Location = new Point(24, 266);
            AgreementLink.Name = "lnkContact";
            AgreementLink.Size = new Size(339, 31);
            AgreementLink.TabIndex = 36;
            AgreementLink.TabStop = true;
            AgreementLink.Text = "If you have any questions, require licensing or the software does not work, please contact our support team at  Support@MelvoNo.ru  .";
            WarningLabel.AutoSize = true;
            WarningLabel.Location = new Point(154, 300);
            WarningLabel.MaximumSize = new Size(250, 26);
            WarningLabel.Name = "lblCopyright";
            WarningLabel.Size = new Size(233, 26);
            WarningLabel.TabIndex = 44;
            WarningLabel.Text = "Copy the ID and send it to Support@MelvoNo.ru";
            WarningLabel.Visible = false;
            NotifyLabel.AutoSize = true;
            NotifyLabel.Location = new Point(5, 304);
            NotifyLabel.Name = "lblOnline";
            NotifyLabel.Size = new Size(126, 13);
            NotifyLabel.TabIndex = 43;
            NotifyLabel.Text = "Activation online method";
            NotifyLabel.Visible = false;
            NotifyCheckBox.AutoSize = true;
            NotifyCheckBox.Location = new Point(137, 304);
            NotifyCheckBox.Name = "chkOnline";
            NotifyCheckBox.Size = new Size(15, 14);
            NotifyCheckBox.TabIndex = 42;
            NotifyCheckBox.UseVisualStyleBackColor = true;
            NotifyCheckBox.Visible = false;
            PurchaseLink.AutoSize = true;
            PurchaseLink.Location = new Point(158, 178);
            PurchaseLink.Name = "lnkBackup";
            PurchaseLink.Size = new Size(205, 13);
            PurchaseLink.TabIndex = 45;
            PurchaseLink.TabStop = true;
            PurchaseLink.Text = "Restore activation from email message";
            SettingsButton.Font = new System.Drawing.Font("Arial", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            SettingsButton.Location = new Point(405, 224);
            SettingsButton.Name = "btnFinder";
            SettingsButton.Size = new Size(115, 25);
            SettingsButton.TabIndex = 46;
            SettingsButton.Text = "TP Settings";
            SettingsButton.UseVisualStyleBackColor = true;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(534, 298);
            Controls.Add(SettingsButton);
            Controls.Add(PurchaseLink);
            Controls.Add(WarningLabel);
            Controls.Add(NotifyLabel);
            Controls.Add(NotifyCheckBox);
            Controls.Add(AgreementLink);
            Controls.Add(DebugLabel);
            Controls.Add(AutoRenewCheckBox);
            Controls.Add(LaunchButton);
            Controls.Add(EmailLabel);
            Controls.Add(EmailBox);
            Controls.Add(CopyrightLabel);
            Controls.Add(SupportLink);
            Controls.Add(btnContinue);
            Controls.Add(NoticeLabel);
            Controls.Add(CloseButton);
            Controls.Add(FooterSeparator);
            Controls.Add(SignInButton);
            Controls.Add(StatusLabel);
            Controls.Add(LicenseStatusBox);
            Controls.Add(RenewButton);
            Controls.Add(LicenseKeyLabel);
            Controls.Add(LicenseKeyBox);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmRegistration2";
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.Manual;
            Text = "Attention ! Activate ultra $ Toposolid from Extractor !";
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Plain auto-properties have no event wiring; only the controls with handlers use backing
        /// fields.
        /// </summary>
        internal virtual System.Windows.Forms.Timer RefreshTimer { get; set; }
        internal virtual System.Windows.Forms.TextBox LicenseStatusBox { get; set; }
        internal virtual System.Windows.Forms.TextBox LicenseKeyBox { get; set; }
        internal virtual System.Windows.Forms.Label LicenseKeyLabel { get; set; }
        /// <summary>
        /// Each time a control is assigned, the setter detaches RenewButton_Click from the old
        /// button and attaches it to the new one. The handler is therefore never left on a replaced
        /// control.
        /// </summary>
        internal virtual Button RenewButton
        {
            get { return this._renewButton; }
            // The setter is synchronized, so concurrent reassignments cannot interleave the detach
            // and attach steps.
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // The delegate is built once and used for both -= and +=. Removal works because
                // delegates for the same method and target compare equal.
                EventHandler obj = this.RenewButton_Click;
                Button renewButton = this._renewButton;
                if (renewButton != null)
                {
                    renewButton.Click -= obj;
                }

                this._renewButton = value;
                renewButton = this._renewButton;
                if (renewButton != null)
                {
                    renewButton.Click += obj;
                }
            }
        }

        /// <summary>
        /// Follows the same detach-then-attach pattern for SignInButton_Click.
        /// </summary>
        internal virtual Button SignInButton
        {
            get { return this._signInButton; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler obj = this.SignInButton_Click;
                Button signInButton = this._signInButton;
                if (signInButton != null)
                {
                    signInButton.Click -= obj;
                }

                this._signInButton = value;
                signInButton = this._signInButton;
                if (signInButton != null)
                {
                    signInButton.Click += obj;
                }
            }
        }

        internal virtual System.Windows.Forms.Label StatusLabel { get; set; }
        internal virtual GroupBox FooterSeparator { get; set; }
        /// <summary>
        /// Follows the same pattern for CloseButton_Click, which saves the agreement checkbox and
        /// closes the form.
        /// </summary>
        internal virtual Button CloseButton
        {
            get { return this._closeButton; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler obj = this.CloseButton_Click;
                Button deButton = this._closeButton;
                if (deButton != null)
                {
                    deButton.Click -= obj;
                }

                this._closeButton = value;
                deButton = this._closeButton;
                if (deButton != null)
                {
                    deButton.Click += obj;
                }
            }
        }

        internal virtual System.Windows.Forms.Label NoticeLabel { get; set; }
        /// <summary>
        /// Follows the same pattern for btnContinue_Click, which opens the license agreement
        /// dialog.
        /// </summary>
        internal virtual Button btnContinue
        {
            get { return this._btnContinue; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler obj = this.btnContinue_Click;
                Button btnContinue = this._btnContinue;
                if (btnContinue != null)
                {
                    btnContinue.Click -= obj;
                }

                this._btnContinue = value;
                btnContinue = this._btnContinue;
                if (btnContinue != null)
                {
                    btnContinue.Click += obj;
                }
            }
        }

        /// <summary>
        /// Follows the same pattern for the LinkClicked event, which opens a web page.
        /// </summary>
        internal virtual System.Windows.Forms.LinkLabel SupportLink
        {
            get { return this._supportLink; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                LinkLabelLinkClickedEventHandler linkHandler = this.SupportLink_LinkClicked;
                LinkLabel supportLink = this._supportLink;
                if (supportLink != null)
                {
                    supportLink.LinkClicked -= linkHandler;
                }

                this._supportLink = value;
                supportLink = this._supportLink;
                if (supportLink != null)
                {
                    supportLink.LinkClicked += linkHandler;
                }
            }
        }

        internal virtual System.Windows.Forms.Label CopyrightLabel { get; set; }
        internal virtual System.Windows.Forms.Label EmailLabel { get; set; }
        internal virtual System.Windows.Forms.TextBox EmailBox { get; set; }
        /// <summary>
        /// Follows the same pattern for LaunchButton_Click. The constructor sets this button's
        /// visibility from the update flag.
        /// </summary>
        internal virtual Button LaunchButton
        {
            get { return this._launchButton; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler obj = this.LaunchButton_Click;
                Button launchButton = this._launchButton;
                if (launchButton != null)
                {
                    launchButton.Click -= obj;
                }

                this._launchButton = value;
                launchButton = this._launchButton;
                if (launchButton != null)
                {
                    launchButton.Click += obj;
                }
            }
        }

        internal virtual System.Windows.Forms.Label DebugLabel { get; set; }
        internal virtual CheckBox AutoRenewCheckBox { get; set; }
        /// <summary>
        /// Two events are wired here. LinkClicked asks about notifications, and Click goes to an
        /// empty handler.
        /// </summary>
        internal virtual LinkLabel AgreementLink
        {
            get { return this._agreementLink; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                LinkLabelLinkClickedEventHandler linkHandler = this.AgreementLink_LinkClicked;
                EventHandler obj = this.AgreementLink_Click;
                LinkLabel agreementLink = this._agreementLink;
                if (agreementLink != null)
                {
                    agreementLink.LinkClicked -= linkHandler;
                    agreementLink.Click -= obj;
                }

                this._agreementLink = value;
                agreementLink = this._agreementLink;
                if (agreementLink != null)
                {
                    agreementLink.LinkClicked += linkHandler;
                    agreementLink.Click += obj;
                }
            }
        }

        internal virtual System.Windows.Forms.Label WarningLabel { get; set; }
        internal virtual System.Windows.Forms.Label NotifyLabel { get; set; }
        /// <summary>
        /// Wires CheckedChanged rather than Click, so the handler also fires when code changes
        /// Checked, not only when the user clicks.
        /// </summary>
        internal virtual CheckBox NotifyCheckBox
        {
            get { return this._notifyCheckBox; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler obj = this._CheckOnlineActivationEventHandler;
                CheckBox notifyCheckBox = this._notifyCheckBox;
                if (notifyCheckBox != null)
                {
                    notifyCheckBox.CheckedChanged -= obj;
                }

                this._notifyCheckBox = value;
                notifyCheckBox = this._notifyCheckBox;
                if (notifyCheckBox != null)
                {
                    notifyCheckBox.CheckedChanged += obj;
                }
            }
        }

        /// <summary>
        /// Follows the same pattern for the LinkClicked event, which opens a backup page in the
        /// browser.
        /// </summary>
        internal virtual LinkLabel PurchaseLink
        {
            get { return this._purchaseLink; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                LinkLabelLinkClickedEventHandler linkHandler = this.PurchaseLink_LinkClicked;
                LinkLabel purchaseLink = this._purchaseLink;
                if (purchaseLink != null)
                {
                    purchaseLink.LinkClicked -= linkHandler;
                }

                this._purchaseLink = value;
                purchaseLink = this._purchaseLink;
                if (purchaseLink != null)
                {
                    purchaseLink.LinkClicked += linkHandler;
                }
            }
        }

        /// <summary>
        /// Follows the same pattern for SettingsButton_Click.
        /// </summary>
        internal virtual Button SettingsButton
        {
            get { return this._settingsButton; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler obj = SettingsButton_Click;
                Button settingsButton = this._settingsButton;
                if (settingsButton != null)
                {
                    settingsButton.Click -= obj;
                }

                this._settingsButton = value;
                settingsButton = this._settingsButton;
                if (settingsButton != null)
                {
                    settingsButton.Click += obj;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if login was successful.
        /// </summary>
        public bool Is_Login
        {
            // Reads and writes the same flag that the constructor initialised. SignInButton_Click
            // sets it after logout to decide how to redraw the form.
            get { return this._loginSuccess; }
            set { this._loginSuccess = value; }
        }

        /// <summary>
        /// Translates all captions first, then either shows the full license details or resets the
        /// fields to the not-activated state.
        /// </summary>
        private void frmRegistration2_Load(object eventSender, EventArgs eventArgs)
        {
            // The window icon comes from a shared resource holder, not from the designer.
            Icon = ResourceConfigurator.WinIcon;
            Text = TranslationHelper.GetTranslator().Translate("Attention ! Activate \"Toposolid Creator\" tool!");
            StatusLabel.Text = TranslationHelper.GetTranslator().Translate("WARNING!!! Are you working with a license purchased from MelvoNo.Ru?");
            EmailLabel.Text = TranslationHelper.GetTranslator().Translate("First name");
            LicenseKeyLabel.Text = TranslationHelper.GetTranslator().Translate("Email: ");
            DebugLabel.Text = TranslationHelper.GetTranslator().Translate("AReceive license file");
            btnContinue.Text = TranslationHelper.GetTranslator().Translate("Acceptance");
            SignInButton.Text = TranslationHelper.GetTranslator().Translate("Login");
            RenewButton.Text = TranslationHelper.GetTranslator().Translate("Request Code");
            LaunchButton.Text = TranslationHelper.GetTranslator().Translate("I Agree");
            NoticeLabel.Text = TranslationHelper.GetTranslator().Translate("By downloading and using the software, you agree to the terms of");
            CopyrightLabel.Text = TranslationHelper.GetTranslator().Translate("MelvoNo.Ru, {0}");
            CloseButton.Text = TranslationHelper.GetTranslator().Translate("Not Agree");
            SettingsButton.Text = TranslationHelper.GetTranslator().Translate("TP Settings");
            // The designer's default link spans the whole text, so it is cleared before a link is
            // added over the translated agreement phrase only.
            AgreementLink.Links.Clear();
            var str = TranslationHelper.GetTranslator().Translate("{0}");
            var part = TranslationHelper.GetTranslator().Translate("User agreement");
            // The translated template decides where the phrase sits. For example, if "{0}"
            // translates to "See {0}" and the phrase is "User agreement", the combined text is
            // "See User agreement", the index is 4 and the length is 14.
            var combined = string.Format(str, part);
            AgreementLink.Text = combined;
            var index = combined.IndexOf(part);
            var length = part.Length;
            AgreementLink.Links.Add(index, length);
            NotifyLabel.Text = TranslationHelper.GetTranslator().Translate("Activation online method");
            WarningLabel.Text = TranslationHelper.GetTranslator().Translate("Copy the ID and send it to");
            PurchaseLink.Text = TranslationHelper.GetTranslator().Translate("Restore activation from email message");

            // Check login status
            if (this._loginSuccess)
            {
                // A signed-in user gets the detailed view from frmRegistration2_Load1, which also
                // sets the Sign In caption. The reset below is skipped.
                this.frmRegistration2_Load1();
                return;
            }

            // The not-signed-in state is a red status box, an empty date field and a Sign In
            // caption. SignInButton_Click compares against that caption to choose its branch.
            this.LicenseStatusBox.Text = "License is not activated";
            this.LicenseStatusBox.BackColor = System.Drawing.Color.Red;
            this.EmailBox.Text = string.Empty;
            this.SignInButton.Text = TranslationHelper.GetTranslator().Translate("Sign In");
        }

        /// <summary>
        /// Redraws the status fields from licenseState. It runs on load and again after a
        /// successful sign-in, so it has to overwrite every field it touches.
        /// </summary>
        private void frmRegistration2_Load1()
        {
            // A full license shows its label, and the email too when one is stored. The status box
            // turns green and the date field shows the end date.
            if (this.licenseState.isLicense)
            {
                if (
                    Operators.CompareString(
                        this.licenseState.email,
                        string.Empty,
                        false) != 0
                )
                {
                    this.LicenseStatusBox.Text =
                        string.Format("License is activated at {0}, " + TranslationHelper.GetTranslator().Translate("Personal email:") + " {1}", this.licenseState.licenseLabel, this.licenseState.email);
                }
                else
                {
                    this.LicenseStatusBox.Text =
                        string.Format("License is activated at {0}", this.licenseState.licenseLabel);
                }

                EmailBox.Text = Conversions.ToString(this.licenseState.endDate);
                this.LicenseStatusBox.BackColor = Color.LightGreen;
                // A "U" license type hides the renew button here, but the licenseRenewable check
                // further down has the final say on its visibility.
                if ((string.Compare(this.licenseState.licenseType, "U", false) == 0))
                {
                    this.RenewButton.Visible = false;
                }

                // The plain | evaluates both comparisons. A "Down" or "Cancel" status turns the
                // box red and appends a contact-support message to the date field.
                if ((string.Compare(this.licenseState.licenseStatus, "Down", false) == 0)
                    | (string.Compare(this.licenseState.licenseStatus, "Cancel", false) == 0))
                {
                    if (Operators.CompareString(this.licenseState.email, string.Empty, false) != 0)
                    {
                        this.LicenseStatusBox.Text =
                            string.Format("License is activated at {0}, " + TranslationHelper.GetTranslator().Translate("Personal email:") + " {1}", this.licenseState.licenseLabel, this.licenseState.email);
                    }
                    else
                    {
                        this.LicenseStatusBox.Text =
                            string.Format("License is activated at {0}", this.licenseState.licenseLabel);
                    }

                    this.LicenseStatusBox.BackColor = Color.Red;
                    EmailBox.Text =
                        EmailBox.Text + string.Empty +
                        TranslationHelper.GetTranslator().Translate("License wasn't yet created, please contact customer services");
                }
            }
            else
            {
                // A trial shows the days left as end date minus today's date. For example, an end
                // date of the 20th seen on the 17th gives 3. A negative value can appear once the
                // trial has passed.
                if (this.licenseState.isTrial)
                {
                    this.LicenseStatusBox.Text =
                        string.Format(
                            TranslationHelper.GetTranslator().Translate("You are in Trial mode, remaining days: {0}"),
                            (this.licenseState.endDate - DateTime.Now.Date).Days.ToString()
                        );
                    this.LicenseStatusBox.BackColor = Color.LightYellow;
                }
                else
                {
                    // Without a license or a trial, the label from the snapshot is shown on a red
                    // background.
                    this.LicenseStatusBox.Text = licenseState.licenseLabel;
                    this.LicenseStatusBox.BackColor = Color.Red;
                }

                // Repeats the "Down"/"Cancel" override for the non-licensed branch, so a cancelled
                // state is shown in red whatever the branch above displayed.
                if ((string.Compare(this.licenseState.licenseStatus, "Down", false) == 0)
                    | (string.Compare(this.licenseState.licenseStatus, "Cancel", false) == 0))
                {
                    if (Operators.CompareString(this.licenseState.email, string.Empty, false) != 0)
                    {
                        this.LicenseStatusBox.Text =
                            string.Format("License is activated at {0}, " + TranslationHelper.GetTranslator().Translate("Personal email:") + " {1}", this.licenseState.licenseLabel, this.licenseState.email);
                    }
                    else
                    {
                        this.LicenseStatusBox.Text =
                            string.Format("License is activated at {0}", this.licenseState.licenseLabel);
                    }

                    this.LicenseStatusBox.BackColor = Color.Red;
                    EmailBox.Text = EmailBox.Text + string.Empty + TranslationHelper.GetTranslator().Translate("License wasn't yet created, please contact customer services");
                }
            }

            try
            {
                // A "Network" license type hides the renew button and replaces the date field text
                // with a busy message.
                if (string.Compare(this.licenseState.licenseType, "Network", false) == 0)
                {
                    this.RenewButton.Visible = false;
                    EmailBox.Text = "Server busy. Please try later.";
                }
            }
            catch (Exception ex)
            {
                // Any exception from the comparison is recorded and cleared at once, so the rest
                // of the load still runs.
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }

            // Доп обновления лицензии
            if (this.licenseState.licenseRenewable)
            {
                this.RenewButton.Visible = true;
            }
            else
            {
                this.RenewButton.Visible = false;
            }

            // Restores three checkbox and text values from the registry under "Settings", with the
            // given defaults when nothing is stored. If the first call changes
            // NotifyCheckBox.Checked, its CheckedChanged handler runs and can disable
            // AutoRenewCheckBox.
            RegistryStore.LoadCheckSetting("Autologin", this.NotifyCheckBox, "Settings", false);
            RegistryStore.LoadTextSetting("Email", this.LicenseKeyBox, "Settings", "Yes");
            // CloseButton_Click writes this "AgreementAccepted" value, so the checkbox state
            // carries over between sessions.
            RegistryStore.LoadCheckSetting("AgreementAccepted", this.AutoRenewCheckBox, "Settings", false);
            // Fills the {0} of the translated footer with the current year.
            this.CopyrightLabel.Text = string.Format(
                TranslationHelper.GetTranslator().Translate("MelvoNo.Ru, {0}"),
                DateTime.Now.Year
            );

            // The caption set here chooses the branch in SignInButton_Click. "Get new license"
            // leads to logout, and "Sign In" opens the email sign-in dialog.
            if (this.Is_Login)
            {
                this.SignInButton.Text = TranslationHelper.GetTranslator().Translate("Get new license");
                return;
            }

            this.SignInButton.Text = TranslationHelper.GetTranslator().Translate("Sign In");
        }

        /// <summary>
        /// An empty "RemoveLogin" registry value under "Customer" counts as signed out. Otherwise
        /// the user is asked to confirm sign-out, and then either a helper program or a browser
        /// page is launched.
        /// </summary>
        private void RenewButton_Click(object eventSender, EventArgs eventArgs)
        {
            if (Operators.CompareString(
                RegistryStore.ReadStringValue("RemoveLogin", "Customer", string.Empty),
                string.Empty,
                false) == 0)
            {
                var messageBoxText = TranslationHelper.GetTranslator().Translate("You are signed out. Do you wish to sign in?");

                var messageResult = MessageBox.Show(
                    messageBoxText,
                    TranslationHelper.GetTranslator().Translate("Attention"),
                    MessageBoxButtons.OKCancel
                );

                if (messageResult == DialogResult.OK)
                {
                    // The sign-in dialog is modal and placed relative to the Revit window. Its
                    // result is not read here.
                    new frmRegistrationLicense(uiApp)
                    {
                        Location = WindowLocationProvider.GetLocationPoint(uiApp)
                    }.ShowDialog();
                }
            }
            else
            {
                var messageBoxText = TranslationHelper.GetTranslator().Translate("You are signed in. Do you want sign out?");

                var messageResult = MessageBox.Show(
                    messageBoxText,
                    TranslationHelper.GetTranslator().Translate("Attention"),
                    MessageBoxButtons.YesNo
                );

                // Any answer other than Yes leaves everything unchanged.
                if (messageResult != DialogResult.Yes) return;

                if (StatusChecks.IsActivated())
                {
                    try
                    {
                        // The helper executable is looked up in the folder of the executing
                        // assembly, derived from its code base URI.
                        var desktopExe = System.IO.Path.Combine(
                            System.IO.Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).AbsolutePath),
                            "downloader.exe"
                        );

                        // Every space is removed from the whole path before launch.
                        var cleaned = desktopExe.Replace(" ", string.Empty);

                        // The runas verb with UseShellExecute asks Windows to start the helper
                        // elevated, which can bring up a UAC prompt. The license key is passed as
                        // its argument.
                        var prs = new Process()
                        {
                            StartInfo = new ProcessStartInfo
                            {
                                FileName = cleaned,
                                UseShellExecute = true,
                                Verb = "runas",
                                CreateNoWindow = true,
                                Arguments = licenseState.licenseKey,
                                WindowStyle = ProcessWindowStyle.Hidden
                            }
                        };

                        prs.Start();
                    }
                    catch (Exception ex)
                    {
                        // A failed launch, for example a declined elevation prompt or a missing
                        // file, shows a translated message instead of throwing to Revit.
                        ProjectData.SetProjectError(ex);
                        MessageBox.Show(TranslationHelper.GetTranslator().Translate("Dpjmmpigfmnbe jglx-lcdute mfm")
                        );
                        ProjectData.ClearProjectError();
                    }
                }
                else
                {
                    // When not activated, the license management page opens in the default
                    // browser. The key is URL-escaped, and a null key becomes an empty string.
                    var startInfo = new ProcessStartInfo("https://manage.melvono.com/customer/licenses/" + Uri.EscapeDataString(licenseState.licenseKey ?? string.Empty))
                    {
                        UseShellExecute = true
                    };
                    Process.Start(startInfo);
                }
            }
        }

        /// <summary>
        /// The button's current caption picks the action. The translated "Sign In" opens the email
        /// sign-in dialog, and any other caption logs out.
        /// </summary>
        private void SignInButton_Click(object eventSender, EventArgs eventArgs)
        {
            if (string.Compare(this.SignInButton.Text, TranslationHelper.GetTranslator().Translate("Sign In"), false) == 0)
            {
                // The sign-in dialog receives this form. Only an OK result refreshes the snapshot
                // and redraws the fields.
                var frmSignInEmailObj = new frmSignInEmail(this);

                if (frmSignInEmailObj.ShowDialog() == DialogResult.OK)
                {
                    this.licenseState = license.License.GetState();

                    this.frmRegistration2_Load1();
                }

                return;
            }
            else
            {
                // Logout reports success by returning 1. Any other value is shown to the user
                // after a general error message.
                var result = license.License.Logout();

                if (result != 1)
                {
                    MessageBox.Show(
                        "Some error occured while logging you out, please contact our support team",
                        TranslationHelper.GetTranslator().Translate("Attention")
                    );
                    MessageBox.Show(result.ToString(), TranslationHelper.GetTranslator().Translate("Attention"));
                    return;
                }

                // Setting this flag makes later dialogs take sign-in from the snapshot's login
                // field instead of from the email.
                SharedState.isUpdateChecked = true;
                // The new clCheck instance is not kept; only its constructor runs, with the UI
                // application and this assembly's path.
                new clCheck(uiApp, Assembly.GetExecutingAssembly().Location);
                this.licenseState = license.License.GetState();
                // A fresh snapshot decides the result. A logged-out state resets the fields just
                // like the not-signed-in path on load.
                Is_Login = licenseState.login;
                if (!Is_Login)
                {
                    this.LicenseStatusBox.Text = "License is not activated";
                    this.LicenseStatusBox.BackColor = System.Drawing.Color.Red;
                    this.EmailBox.Text = string.Empty;
                    this.SignInButton.Text = TranslationHelper.GetTranslator().Translate("Sign In");
                    return;
                }

                // The snapshot still reporting a login after logout is treated as an error.
                MessageBox.Show(
                    "Some error occured while logging you out, please contact our support team",
                    TranslationHelper.GetTranslator().Translate("Attention")
                );
            }
        }

        /// <summary>
        /// Opens the license agreement as a modal dialog, placed relative to the Revit window.
        /// </summary>
        private void btnContinue_Click(object eventSender, EventArgs eventArgs)
        {
            new frmLicenseAgreement()
            {
                Location = WindowLocationProvider.GetLocationPoint(uiApp)
            }.ShowDialog();
        }

        /// <summary>
        /// Saves AutoRenewCheckBox as "Yes" or "No" under "AgreementAccepted", which
        /// frmRegistration2_Load1 reads back next time, then closes the dialog.
        /// </summary>
        private void CloseButton_Click(object eventSender, EventArgs eventArgs)
        {
            var value = this.AutoRenewCheckBox.Checked ? "Yes" : "No";
            RegistryStore.WriteValue("AgreementAccepted", "Settings", value);
            Close();
        }

        private void SupportLink_LinkClicked(
            object eventSender,
            System.Windows.Forms.LinkLabelLinkClickedEventArgs eventArgs
        )
        {
            // Opens a fixed web page in the default browser through the shell.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://MelvoNo.ru/home/requestDemo")
            {
                UseShellExecute = true
            });
        }

        /// <summary>
        /// Takes a version string scraped from an update page and opens the versioned update URL if
        /// it responds. Otherwise it falls back to the base update URL.
        /// </summary>
        private void LaunchButton_Click(object eventSender, EventArgs eventArgs)
        {
            var version = UpdateChecker2.ScrapeVersionFromPage("https://updates.example/version");
            ProcessStartInfo startInfo;
            if (SharedState.IsUrlOk(SharedState.updateUrl + version + "/"))
            {
                startInfo = new ProcessStartInfo(SharedState.updateUrl + version + "/");
            }
            else
            {
                startInfo = new ProcessStartInfo(SharedState.updateUrl + "/");
            }

            startInfo.UseShellExecute = true;
            Process.Start(startInfo);
        }

        private void AgreementLink_LinkClicked(
            object eventSender,
            System.Windows.Forms.LinkLabelLinkClickedEventArgs eventArgs
        )
        {
            // The answer is stored as "Yes" or "No" under "Notifications" in the "Settings"
            // registry key.
            var messageResult = MessageBox.Show(
                TranslationHelper.GetTranslator().Translate("Do you want to receive notifications?"),
                TranslationHelper.GetTranslator().Translate("Attention"),
                MessageBoxButtons.YesNo
            );

            if (messageResult == DialogResult.Yes)
            {
                RegistryStore.WriteValue("Notifications", "Settings", "Yes");
                return;
            }

            RegistryStore.WriteValue("Notifications", "Settings", "No");
        }

        private void AgreementLink_Click(object eventSender, EventArgs eventArgs)
        {
        }

        private void PurchaseLink_LinkClicked(
            object eventSender,
            System.Windows.Forms.LinkLabelLinkClickedEventArgs eventArgs
        )
        {
            var startInfo = new System.Diagnostics.ProcessStartInfo("https://manage.melvono.com/customer/backup")
            {
                UseShellExecute = true
            };

            System.Diagnostics.Process.Start(startInfo);
        }

        /// <summary>
        /// While NotifyCheckBox is checked, AutoRenewCheckBox is forced unchecked and disabled.
        /// Unchecking only re-enables it and does not restore its previous value.
        /// </summary>
        private void _CheckOnlineActivationEventHandler(object eventSender, EventArgs eventArgs)
        {
            if (this.NotifyCheckBox.Checked)
            {
                this.AutoRenewCheckBox.Checked = false;
                this.AutoRenewCheckBox.Enabled = false;
                return;
            }

            this.AutoRenewCheckBox.Enabled = true;
        }

        private void SettingsButton_Click(object eventSender, EventArgs eventArgs)
        {
            SettingsOpener.Run();
        }

        private void frmRegistration2_Load2(object eventSender, EventArgs eventArgs)
        {
        }
    }
}
