using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Microsoft.VisualBasic.CompilerServices;
using MultiLan;

namespace Environment
{
    [DesignerGenerated]
    public class frmRunUpdate : Form
    {
        public delegate void UnloadDLLDelegate(UIControlledApplication application, ref ProgressBar pb, ref Button btn);

        [AccessedThroughProperty("ProgressBar")]
        private System.Windows.Forms.ProgressBar _ProgressBar;

        public frmRunUpdate(frmRunUpdate.UnloadDLLDelegate mysub, UIControlledApplication application, bool isUpdate)
        {
            this.Load += this.frmUpdateRevit_Load;
            this.buttonPressed = false;
            this.InitializeComponent();
            this._isUpdate = isUpdate;
            frmRunUpdate.UnloadDLLDelegate UnloadDLLDelegate = mysub;
            UIControlledApplication application2 = application;
            ProgressBar pb = this.ProgressBar;
            Button btn = this.OkButton;
            UnloadDLLDelegate.Invoke(application2, ref pb, ref btn);
            this.OkButton = btn;
            this.ProgressBar = pb;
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmRunUpdate));
            this.PB = new System.Windows.Forms.PictureBox();
            this.StatusLabel = new System.Windows.Forms.Label();
            this.OkButton = new System.Windows.Forms.Button();
            this.ProgressBar = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)this.PB).BeginInit();
            this.SuspendLayout();

            this.PB.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right)));
            this.PB.Image = (Image)ResourceImages.ManifestBitmap04();
            this.PB.Location = new Point(0, 0);
            this.PB.Name = StringDecoder.jb(1483098461);
            this.PB.Size = new Size(596, 303);
            this.PB.SizeMode = PictureBoxSizeMode.Zoom;
            this.PB.TabIndex = 28;
            this.PB.TabStop = false;

            this.StatusLabel.AutoSize = true;
            this.StatusLabel.Location = new Point(147, 318);
            this.StatusLabel.Name = StringDecoder.jb(1483186182);
            this.StatusLabel.Size = new Size(296, 13);
            this.StatusLabel.TabIndex = 29;
            this.StatusLabel.Text = StringDecoder.jb(1483098447);

            this.OkButton.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
            this.OkButton.Font = new Font(StringDecoder.jb(1483187374), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.OkButton.Location = new Point(253, 363);
            this.OkButton.Name = StringDecoder.jb(1483186983);
            this.OkButton.Size = new Size(98, 24);
            this.OkButton.TabIndex = 30;
            this.OkButton.Text = StringDecoder.jb(1483186387);
            this.OkButton.UseVisualStyleBackColor = true;

            this.ProgressBar.Location = new Point(150, 334);
            this.ProgressBar.Name = StringDecoder.jb(1483186527);
            this.ProgressBar.Size = new Size(293, 23);
            this.ProgressBar.TabIndex = 31;

            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(600, 395);
            this.Controls.Add(this.ProgressBar);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.StatusLabel);
            this.Controls.Add(this.PB);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = StringDecoder.jb(1483098374);
            this.Text = StringDecoder.jb(1483098409);
            ((System.ComponentModel.ISupportInitialize)this.PB).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        internal virtual System.Windows.Forms.PictureBox PB { get; [MethodImpl(MethodImplOptions.Synchronized)] set; }

        internal virtual System.Windows.Forms.Label StatusLabel { get; [MethodImpl(MethodImplOptions.Synchronized)] set; }

        internal virtual System.Windows.Forms.Button OkButton
        {
            get
            {
                return this.__OkButton;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = new EventHandler(this.btnOK_Click);
                Button button = this.__OkButton;
                if (button != null)
                {
                    button.Click -= eventHandler;
                }
                this.__OkButton = value;
                button = this.__OkButton;
                if (button != null)
                {
                    button.Click += eventHandler;
                }
            }
        }

        public virtual System.Windows.Forms.ProgressBar ProgressBar
        {
            get
            {
                return this._ProgressBar;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._ProgressBar = value;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.buttonPressed = true;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void frmUpdateRevit_Load(object sender, EventArgs e)
        {
            this.Icon = ResourceConfigurator.WinIcon;
            if (this._isUpdate)
            {
                this.Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483097818));
                this.StatusLabel.Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483097793));
            }
            else
            {
                this.Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483097830));
                this.StatusLabel.Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483097728));
            }
            this.OkButton.Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483187505));
        }

        private IContainer components;
        [AccessedThroughProperty("OkButton")]
        private System.Windows.Forms.Button __OkButton;
        private bool _isUpdate;
        public bool buttonPressed;
    }
}
