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
    public class frmRegistrationLicense2 : Form
    {
        private IContainer components;

        private Timer refreshTimer;

        private TextBox emailBox;

        private Label messageLabel;

        private GroupBox detailsGroup;

        private Button openLinkButton;

        private Button closeButton;

        private Label headingLabel;

        private Label firstStepLabel;

        private Label secondStepLabel;

        public frmRegistrationLicense2()
        {
            base.Load += new EventHandler(frmRegistrationLicense2_Load);
            InitializeComponent();
        }

        [DebuggerNonUserCode()]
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



        [DebuggerStepThrough()]
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(frmRegistrationLicense2));
			this.SetRefreshTimer(new Timer(this.components));
			this.SetEmailBox(new TextBox());
			this.SetMessageLabel(new Label());
			this.SetDetailsGroup(new GroupBox());
			this.SetOpenLinkButton(new Button());
			this.SetCloseButton(new Button());
			this.SetHeadingLabel(new Label());
			this.SetFirstStepLabel(new Label());
			this.SetSecondStepLabel(new Label());
			this.SuspendLayout();
			this.GetRefreshTimer().Interval = 2000;
			this.GetEmailBox().Font = new System.Drawing.Font(StringDecoder.jb(1483187374), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
			this.GetEmailBox().Location = new Point(156, 13);
			this.GetEmailBox().Name = StringDecoder.jb(1483099599);
			this.GetEmailBox().Size = new Size(314, 20);
			this.GetEmailBox().TabIndex = 10;
			this.GetMessageLabel().AutoSize = true;
			this.GetMessageLabel().Font = new System.Drawing.Font(StringDecoder.jb(1483187374), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
			this.GetMessageLabel().Location = new Point(9, 16);
			this.GetMessageLabel().Name = StringDecoder.jb(1483099646);
			this.GetMessageLabel().Size = new Size(113, 13);
			this.GetMessageLabel().TabIndex = 11;
			this.GetMessageLabel().Text = StringDecoder.jb(1483099544);
			this.GetDetailsGroup().Location = new Point(3, 113);
			this.GetDetailsGroup().Name = StringDecoder.jb(1483187390);
			this.GetDetailsGroup().Size = new Size(509, 10);
			this.GetDetailsGroup().TabIndex = 22;
			this.GetDetailsGroup().TabStop = false;
			this.GetOpenLinkButton().Font = new System.Drawing.Font(StringDecoder.jb(1483187374), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
			this.GetOpenLinkButton().Location = new Point(372, 132);
			this.GetOpenLinkButton().Name = StringDecoder.jb(1483099527);
			this.GetOpenLinkButton().Size = new Size(98, 24);
			this.GetOpenLinkButton().TabIndex = 24;
			this.GetOpenLinkButton().Text = StringDecoder.jb(1483099573);
			this.GetOpenLinkButton().UseVisualStyleBackColor = true;
			this.GetCloseButton().Font = new System.Drawing.Font(StringDecoder.jb(1483187374), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
			this.GetCloseButton().Location = new Point(11, 132);
			this.GetCloseButton().Name = StringDecoder.jb(1483186252);
			this.GetCloseButton().Size = new Size(98, 24);
			this.GetCloseButton().TabIndex = 30;
			this.GetCloseButton().Text = StringDecoder.jb(1483186546);
			this.GetCloseButton().UseVisualStyleBackColor = true;
			this.GetHeadingLabel().Font = new System.Drawing.Font(StringDecoder.jb(1483187374), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
			this.GetHeadingLabel().Location = new Point(8, 38);
			this.GetHeadingLabel().Name = StringDecoder.jb(1483099552);
			this.GetHeadingLabel().Size = new Size(462, 22);
			this.GetHeadingLabel().TabIndex = 31;
			this.GetHeadingLabel().Text = StringDecoder.jb(1483099467);
			this.GetFirstStepLabel().Font = new System.Drawing.Font(StringDecoder.jb(1483187374), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
			this.GetFirstStepLabel().Location = new Point(8, 60);
			this.GetFirstStepLabel().Name = StringDecoder.jb(1483099441);
			this.GetFirstStepLabel().Size = new Size(462, 22);
			this.GetFirstStepLabel().TabIndex = 32;
			this.GetFirstStepLabel().Text = StringDecoder.jb(1483099429);
			this.GetSecondStepLabel().Font = new System.Drawing.Font(StringDecoder.jb(1483187374), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
			this.GetSecondStepLabel().Location = new Point(8, 83);
			this.GetSecondStepLabel().Name = StringDecoder.jb(1483098850);
			this.GetSecondStepLabel().Size = new Size(462, 35);
			this.GetSecondStepLabel().TabIndex = 33;
			this.GetSecondStepLabel().Text = StringDecoder.jb(1483098773);
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(484, 163);
			base.Controls.Add(this.GetSecondStepLabel());
			base.Controls.Add(this.GetFirstStepLabel());
			base.Controls.Add(this.GetHeadingLabel());
			base.Controls.Add(this.GetCloseButton());
			base.Controls.Add(this.GetOpenLinkButton());
			base.Controls.Add(this.GetDetailsGroup());
			base.Controls.Add(this.GetMessageLabel());
			base.Controls.Add(this.GetEmailBox());
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = StringDecoder.jb(1483098640);
			base.SizeGripStyle = SizeGripStyle.Hide;
			base.StartPosition = FormStartPosition.Manual;
			this.Text = StringDecoder.jb(1483182509);
			base.ResumeLayout(false);
			base.PerformLayout();
		}

        internal virtual Timer GetRefreshTimer() => this.refreshTimer;
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetRefreshTimer(Timer value)
        {
            EventHandler obj = new EventHandler(this.RefreshTimer_Tick);
            Timer timer = this.refreshTimer;
            if (timer != null)
            {
                timer.Tick -= obj;
            }
            this.refreshTimer = value;
            timer = this.refreshTimer;
            if (timer != null)
            {
                timer.Tick += obj;
            }
        }

        internal virtual TextBox GetEmailBox() => this.emailBox; [MethodImpl(MethodImplOptions.Synchronized)] internal virtual void SetEmailBox(TextBox value) => this.emailBox = value;

        internal virtual Label GetMessageLabel() => this.messageLabel; [MethodImpl(MethodImplOptions.Synchronized)] internal virtual void SetMessageLabel(Label value) => this.messageLabel = value;

        internal virtual GroupBox GetDetailsGroup() => this.detailsGroup; [MethodImpl(MethodImplOptions.Synchronized)] internal virtual void SetDetailsGroup(GroupBox value) => this.detailsGroup = value;

        internal virtual Button GetOpenLinkButton() => this.openLinkButton;
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetOpenLinkButton(Button value)
        {
            EventHandler obj = new EventHandler(this.OpenLinkButton_Click);
            Button button = this.openLinkButton;
            if (button != null)
            {
                button.Click -= obj;
            }
            this.openLinkButton = value;
            button = this.openLinkButton;
            if (button != null)
            {
                button.Click += obj;
            }
        }

        internal virtual Button GetCloseButton() => this.closeButton;
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetCloseButton(Button value)
        {
            EventHandler obj = new EventHandler(this.CloseButton_Click);
            Button button = this.closeButton;
            if (button != null)
            {
                button.Click -= obj;
            }
            this.closeButton = value;
            button = this.closeButton;
            if (button != null)
            {
                button.Click += obj;
            }
        }

        internal virtual Label GetHeadingLabel() => this.headingLabel; [MethodImpl(MethodImplOptions.Synchronized)] internal virtual void SetHeadingLabel(Label value) => this.headingLabel = value;

        internal virtual Label GetFirstStepLabel() => this.firstStepLabel; [MethodImpl(MethodImplOptions.Synchronized)] internal virtual void SetFirstStepLabel(Label value) => this.firstStepLabel = value;

        internal virtual Label GetSecondStepLabel() => this.secondStepLabel; [MethodImpl(MethodImplOptions.Synchronized)] internal virtual void SetSecondStepLabel(Label value) => this.secondStepLabel = value;

        private void frmRegistrationLicense2_Load(object sender, EventArgs e)
        {
            Icon = ResourceConfigurator.WinIcon;
            Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483099916));
            GetMessageLabel().Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483098686));
            GetHeadingLabel().Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483099100));
            GetFirstStepLabel().Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483099131));
            GetSecondStepLabel().Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483099107));
            GetCloseButton().Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483104206));
            GetOpenLinkButton().Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483099018));
        }

        private void RefreshTimer_Tick(object sender, EventArgs e)
        {
            Close();
        }

        private void OpenLinkButton_Click(object sender, EventArgs e)
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = StringDecoder.jb(1483099068) + GetEmailBox().Text,
                UseShellExecute = true
            });
            Close();
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
