using Environment;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
namespace Environment
{
    [DesignerGenerated()]
    public class frmMessage : Form
    {
        private IContainer components;

        public frmMessage()
        {
            Load += new EventHandler(frmMessage_Load);
            InitializeComponent();
        }

        // Form overrides dispose to clean up the component list.
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components is not null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(frmMessage));
            SetOkButton(new Button());
            SetCancelButton(new Button());
            SetShowAgainCheckBox(new CheckBox());
            SetIconPictureBox(new PictureBox());
            SetMessageLabel(new Label());
            SetDividerGroupBox(new GroupBox());
            ((System.ComponentModel.ISupportInitialize)IconPictureBox()).BeginInit();
            SuspendLayout();
            OkButton().Font = new Font("Arial", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            OkButton().Location = new Point(182, 67);
            OkButton().Name = "btnOK";
            OkButton().Size = new Size(68, 24);
            OkButton().TabIndex = 25;
            OkButton().Text = "OK";
            OkButton().UseVisualStyleBackColor = true;
            CancelButton().Font = new Font("Arial", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            CancelButton().Location = new Point(256, 67);
            CancelButton().Name = "btnCancel";
            CancelButton().Size = new Size(68, 24);
            CancelButton().TabIndex = 26;
            CancelButton().Text = "Cancel";
            CancelButton().UseVisualStyleBackColor = true;
            ShowAgainCheckBox().AutoSize = true;
            ShowAgainCheckBox().Location = new Point(9, 70);
            ShowAgainCheckBox().Name = "chkDes";
            ShowAgainCheckBox().Size = new Size(100, 17);
            ShowAgainCheckBox().TabIndex = 27;
            ShowAgainCheckBox().Text = "Nie prosić więcej";
            ShowAgainCheckBox().UseVisualStyleBackColor = true;
            IconPictureBox().Image = (Image)ResourceImages.ManifestBitmap03();
            IconPictureBox().Location = new Point(6, 7);
            IconPictureBox().Name = "pcbAlert";
            IconPictureBox().Size = new Size(40, 45);
            IconPictureBox().TabIndex = 29;
            IconPictureBox().TabStop = false;
            MessageLabel().AutoSize = true;
            MessageLabel().Location = new Point(69, 22);
            MessageLabel().Name = "lblQuestion";
            MessageLabel().Size = new Size(108, 13);
            MessageLabel().TabIndex = 0;
            MessageLabel().Text = "Uruchomić widok 3D?";
            DividerGroupBox().Location = new Point(-4, 55);
            DividerGroupBox().Name = "lblInfo";
            DividerGroupBox().Size = new Size(338, 10);
            DividerGroupBox().TabIndex = 30;
            DividerGroupBox().TabStop = false;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(331, 97);
            ControlBox = false;
            Controls.Add(DividerGroupBox());
            Controls.Add(MessageLabel());
            Controls.Add(IconPictureBox());
            Controls.Add(ShowAgainCheckBox());
            Controls.Add(CancelButton());
            Controls.Add(OkButton());
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmMessage";
            Text = "Wyświetlanie modelu 3D";
            ((System.ComponentModel.ISupportInitialize)IconPictureBox()).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private Button _btnOK;

        internal virtual Button OkButton()
        {
            return _btnOK;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetOkButton(Button value)
        {
            EventHandler value1 = new EventHandler(btnOK_Click);
            var v_btnOK_Click = _btnOK;
            if (v_btnOK_Click is not null)
            {
                v_btnOK_Click.Click -= value1;
            }

            _btnOK = value;
            v_btnOK_Click = _btnOK;
            if (v_btnOK_Click is not null)
            {
                v_btnOK_Click.Click += value1;
            }
        }

        private Button _btnCancel;

        internal new virtual Button CancelButton()
        {
            return _btnCancel;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetCancelButton(Button value)
        {
            EventHandler value2 = new EventHandler(btnCancel_Click);
            var v_btnCancel_Click = _btnCancel;
            if (v_btnCancel_Click is not null)
            {
                v_btnCancel_Click.Click -= value2;
            }

            _btnCancel = value;
            v_btnCancel_Click = _btnCancel;
            if (v_btnCancel_Click is not null)
            {
                v_btnCancel_Click.Click += value2;
            }
        }

        private CheckBox _chkDes;

        internal virtual CheckBox ShowAgainCheckBox()
        {
            return _chkDes;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetShowAgainCheckBox(CheckBox value)
        {
            _chkDes = value;
        }

        private PictureBox _pcbAlert;

        internal virtual PictureBox IconPictureBox()
        {
            return _pcbAlert;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetIconPictureBox(PictureBox value)
        {
            _pcbAlert = value;
        }

        private Label _lblQuestion;

        internal virtual Label MessageLabel()
        {
            return _lblQuestion;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetMessageLabel(Label value)
        {
            _lblQuestion = value;
        }

        private GroupBox _lblInfo;

        internal virtual GroupBox DividerGroupBox()
        {
            return _lblInfo;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void SetDividerGroupBox(GroupBox value)
        {
            _lblInfo = value;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            SharedState.showMessages = !ShowAgainCheckBox().Checked;
            SharedState.isEnabled = true;                                 // ok click
            DialogResult = DialogResult.OK;
        }

        private void frmMessage_Load(object sender, EventArgs e)
        {
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            SharedState.showMessages = !ShowAgainCheckBox().Checked;
            SharedState.isEnabled = false;                                // cancel click
            DialogResult = DialogResult.Cancel;
        }
    }
}
