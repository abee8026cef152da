using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;

namespace DWGR
{
    [DesignerGenerated()]
    public class frmSelectDWG : Form
    {
        private IContainer components;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Button _okButton;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Button _ignoreButton;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Label _infoLabel;

        public frmSelectDWG()
        {
            Load += new System.EventHandler(frmSelectDWG_Load);
            InitializeComponent();
        }

        // Form overrides dispose to clean up the component list.
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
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
        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(frmSelectDWG));
            OkButton(new Button());
            IgnoreButton(new Button());
            InfoLabel(new Label());
            SuspendLayout();
            // 
            // btnOK
            // 
            OkButton().DialogResult = DialogResult.OK;
            OkButton().Font = new Font("Segoe UI", 9.0f, FontStyle.Bold, GraphicsUnit.Point, (byte)(204));
            OkButton().Location = new Point(309, 85);
            OkButton().Name = "btnOK";
            OkButton().Size = new Size(134, 30);
            OkButton().TabIndex = 0;
            OkButton().Text = "OK (Enter)";
            OkButton().UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            IgnoreButton().DialogResult = DialogResult.Ignore;
            IgnoreButton().Font = new Font("Segoe UI", 9.0f, FontStyle.Bold, GraphicsUnit.Point, (byte)(204));
            IgnoreButton().Location = new Point(158, 85);
            IgnoreButton().Name = "btnCancel";
            IgnoreButton().Size = new Size(134, 30);
            IgnoreButton().TabIndex = 1;
            IgnoreButton().Text = "Cancel (Esc)";
            IgnoreButton().UseVisualStyleBackColor = true;
            // 
            // Label1
            // 
            InfoLabel().Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            InfoLabel().AutoSize = true;
            InfoLabel().Font = new Font("Segoe UI", 10.0f, FontStyle.Regular, GraphicsUnit.Point, (byte)(204));
            InfoLabel().Location = new Point(32, 37);
            InfoLabel().Name = "Label1";
            InfoLabel().Size = new Size(36, 20);
            InfoLabel().TabIndex = 2;
            InfoLabel().Text = "N/A";
            InfoLabel().TextAlign = ContentAlignment.MiddleCenter;
            // 
            // MyUI_frm2
            // 
            AutoScaleDimensions = new global::System.Drawing.SizeF(8.0f, 16.0f);
            AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new Size(452, 127);
            Controls.Add(InfoLabel());
            Controls.Add(IgnoreButton());
            Controls.Add(OkButton());
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "MyUI_frm2";
            Text = "Select A DWG File To Parse";
            ResumeLayout(false);
            PerformLayout();
        }

        internal virtual Button OkButton()
        {
            return _okButton;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void OkButton(Button value)
        {
            System.EventHandler value_Click = new System.EventHandler(BtnOK_Click);
            Button temp_obj = _okButton;
            if (temp_obj != null)
            {
                temp_obj.Click -= value_Click;
            }

            _okButton = value;
            temp_obj = _okButton;
            if (temp_obj != null)
            {
                temp_obj.Click += value_Click;
            }
        }

        internal virtual Button IgnoreButton()
        {
            return _ignoreButton;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void IgnoreButton(Button value)
        {
            _ignoreButton = value;
        }

        internal virtual Label InfoLabel()
        {
            return _infoLabel;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual void InfoLabel(Label value)
        {
            _infoLabel = value;
        }

        private void frmSelectDWG_Load(object sender, EventArgs e)
        {
            InfoLabel().Text = LocalizedStrings.GetLocalizedString3();
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
        }
    }
}
