using license;
using Microsoft.VisualBasic.CompilerServices;
using MultiLan;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using WindowLocationProviderNS;

namespace Environment
{
    [DesignerGenerated]
    public class frmRegistrationLicense : Form
    {
        private IContainer components;
        private Timer pollTimer;
        private TextBox licenseKeyBox;
        private Label promptLabel;
        private GroupBox noticeGroup;

        private Button continueButton;

        private Button requestButton;

        private Button websiteButton;

        private Button cancelButton;

        private Autodesk.Revit.UI.UIApplication uiApplication;

        public frmRegistrationLicense(Autodesk.Revit.UI.UIApplication uiapp1)
        {
            base.Load += new EventHandler(frmRegistrationLicense_Load);
            InitializeComponent();
            this.uiApplication = uiapp1;
        }

        [DebuggerNonUserCode]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && this.components != null)
                {
                    this.components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }



        [DebuggerStepThrough]
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(frmRegistrationLicense));
			this.SetPollTimer(new Timer(this.components));
			this.SetLicenseKeyBox(new TextBox());
			this.SetPromptLabel(new Label());
			this.SetNoticeGroup(new GroupBox());
			this.SetContinueButton(new Button());
			this.SetRequestButton(new Button());
			this.SetWebsiteButton(new Button());
			this.SetCancelButton(new Button());
			this.SuspendLayout();
			this.GetPollTimer().Interval = 2000;
			this.GetLicenseKeyBox().Font = new System.Drawing.Font(StringDecoder.jb(1483187374), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
			this.GetLicenseKeyBox().Location = new Point(115, 10);
			this.GetLicenseKeyBox().Name = StringDecoder.jb(1483099693);
			this.GetLicenseKeyBox().Size = new Size(355, 20);
			this.GetLicenseKeyBox().TabIndex = 10;
			this.GetPromptLabel().Font = new System.Drawing.Font(StringDecoder.jb(1483187374), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
			this.GetPromptLabel().Location = new Point(9, 13);
			this.GetPromptLabel().Name = StringDecoder.jb(1483100113);
			this.GetPromptLabel().Size = new Size(100, 22);
			this.GetPromptLabel().TabIndex = 11;
			this.GetPromptLabel().Text = StringDecoder.jb(1483100100);
			this.GetNoticeGroup().Location = new Point(3, 105);
			this.GetNoticeGroup().Name = StringDecoder.jb(1483187390);
			this.GetNoticeGroup().Size = new Size(509, 10);
			this.GetNoticeGroup().TabIndex = 22;
			this.GetNoticeGroup().TabStop = false;
			this.GetContinueButton().DialogResult = DialogResult.Yes;
			this.GetContinueButton().Font = new System.Drawing.Font(StringDecoder.jb(1483187374), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
			this.GetContinueButton().Location = new Point(372, 124);
			this.GetContinueButton().Name = StringDecoder.jb(1483100140);
			this.GetContinueButton().Size = new Size(98, 24);
			this.GetContinueButton().TabIndex = 24;
			this.GetContinueButton().Text = StringDecoder.jb(1483100059);
			this.GetContinueButton().UseVisualStyleBackColor = true;
			this.GetRequestButton().Font = new System.Drawing.Font(StringDecoder.jb(1483187374), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
			this.GetRequestButton().Location = new Point(12, 43);
			this.GetRequestButton().Name = StringDecoder.jb(1483100055);
			this.GetRequestButton().Size = new Size(458, 24);
			this.GetRequestButton().TabIndex = 26;
			this.GetRequestButton().Text = StringDecoder.jb(1483100084);
			this.GetRequestButton().UseVisualStyleBackColor = true;
			this.GetWebsiteButton().Font = new System.Drawing.Font(StringDecoder.jb(1483187374), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
			this.GetWebsiteButton().Location = new Point(12, 77);
			this.GetWebsiteButton().Name = StringDecoder.jb(1483099986);
			this.GetWebsiteButton().Size = new Size(458, 24);
			this.GetWebsiteButton().TabIndex = 29;
			this.GetWebsiteButton().Text = StringDecoder.jb(1483100025);
			this.GetWebsiteButton().UseVisualStyleBackColor = true;
			this.GetCancelButton().Font = new System.Drawing.Font(StringDecoder.jb(1483187374), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
			this.GetCancelButton().Location = new Point(11, 124);
			this.GetCancelButton().Name = StringDecoder.jb(1483186252);
			this.GetCancelButton().Size = new Size(98, 24);
			this.GetCancelButton().TabIndex = 30;
			this.GetCancelButton().Text = StringDecoder.jb(1483186546);
			this.GetCancelButton().UseVisualStyleBackColor = true;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(484, 153);
			base.Controls.Add(this.GetCancelButton());
			base.Controls.Add(this.GetWebsiteButton());
			base.Controls.Add(this.GetRequestButton());
			base.Controls.Add(this.GetContinueButton());
			base.Controls.Add(this.GetNoticeGroup());
			base.Controls.Add(this.GetPromptLabel());
			base.Controls.Add(this.GetLicenseKeyBox());
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = StringDecoder.jb(1483100015);
			base.SizeGripStyle = SizeGripStyle.Hide;
			base.StartPosition = FormStartPosition.Manual;
			this.Text = StringDecoder.jb(1483182509);
			base.ResumeLayout(false);
			base.PerformLayout();
		}

        internal virtual Timer GetPollTimer() => this.pollTimer;
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetPollTimer(Timer value) => this.pollTimer = value;

        internal virtual TextBox GetLicenseKeyBox() => this.licenseKeyBox; [MethodImpl(MethodImplOptions.Synchronized)] internal virtual void SetLicenseKeyBox(TextBox value) => this.licenseKeyBox = value;

        internal virtual Label GetPromptLabel() => this.promptLabel; [MethodImpl(MethodImplOptions.Synchronized)] internal virtual void SetPromptLabel(Label value) => this.promptLabel = value;

        internal virtual GroupBox GetNoticeGroup() => this.noticeGroup; [MethodImpl(MethodImplOptions.Synchronized)] internal virtual void SetNoticeGroup(GroupBox value) => this.noticeGroup = value;

        internal virtual Button GetContinueButton() => this.continueButton;
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetContinueButton(Button value)
        {
            EventHandler obj = new EventHandler(this.ContinueButton_Click);
            Button button = this.continueButton;
            if (button != null)
            {
                button.Click -= obj;
            }
            this.continueButton = value;
            button = this.continueButton;
            if (button != null)
            {
                button.Click += obj;
            }
        }

        internal virtual Button GetRequestButton() => this.requestButton;
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetRequestButton(Button value)
        {
            EventHandler obj = new EventHandler(this.RequestButton_Click);
            Button button = this.requestButton;
            if (button != null)
            {
                button.Click -= obj;
            }
            this.requestButton = value;
            button = this.requestButton;
            if (button != null)
            {
                button.Click += obj;
            }
        }

        internal virtual Button GetWebsiteButton() => this.websiteButton;
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetWebsiteButton(Button value)
        {
            EventHandler obj = new EventHandler(this.WebsiteButton_Click);
            Button button = this.websiteButton;
            if (button != null)
            {
                button.Click -= obj;
            }
            this.websiteButton = value;
            button = this.websiteButton;
            if (button != null)
            {
                button.Click += obj;
            }
        }

        internal virtual Button GetCancelButton() => this.cancelButton;
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetCancelButton(Button value)
        {
            EventHandler obj = new EventHandler(this.CancelButton_Click);
            Button button = this.cancelButton;
            if (button != null)
            {
                button.Click -= obj;
            }
            this.cancelButton = value;
            button = this.cancelButton;
            if (button != null)
            {
                button.Click += obj;
            }
        }

        private void frmRegistrationLicense_Load(object sender, EventArgs e)
        {
            this.Icon = ResourceConfigurator.WinIcon;
            Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483099916));
            this.GetPromptLabel().Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483099946));
            this.GetRequestButton().Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483099345));
            this.GetWebsiteButton().Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483099378));
            this.GetCancelButton().Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483104206));
            this.GetContinueButton().Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483099293));
            ToString();
        }

        private void ContinueButton_Click(object sender, EventArgs e)
        {
            switch (license.License.setLicense(this.GetLicenseKeyBox().Text))
            {
                case -5:
                    {
                        Autodesk.Revit.UI.TaskDialog.Show(TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483100906)), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483099264)));
                        return;
                    }
                case -4:
                    {
                        Autodesk.Revit.UI.TaskDialog.Show(TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483100906)), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483099228)));
                        return;
                    }
                case -3:
                    {
                        Autodesk.Revit.UI.TaskDialog.Show(TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483100906)), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483099257)));
                        return;
                    }
                case -2:
                    {
                        Autodesk.Revit.UI.TaskDialog.Show(TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483100906)), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483099232)));
                        return;
                    }
                case -1:
                    Autodesk.Revit.UI.TaskDialog.Show(TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483100906)), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483099149)));
                    return;
                case 0:
                    Autodesk.Revit.UI.TaskDialog.Show(TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483100906)), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483099199)));
                    return;
                case 1:
                    Autodesk.Revit.UI.TaskDialog.Show(TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483100906)), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483099175)));
                    break;
            }

            Close();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void RequestButton_Click(object sender, EventArgs e)
        {
            new frmRegistrationLicense2
            {
                Location = WindowLocationProvider.GetLocationPoint(this.uiApplication)
            }.ShowDialog();
        }

        private void WebsiteButton_Click(object sender, EventArgs e)
        {
            Process.Start(StringDecoder.jb(1483169677));
        }
    }
}
