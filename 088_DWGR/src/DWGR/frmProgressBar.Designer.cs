namespace DWGR
{
    [global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
    public class frmProgressBar : global::System.Windows.Forms.Form
    {
        private global::System.ComponentModel.IContainer components;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("pfParseDWG")]
        private global::System.Windows.Forms.ProgressBar _pfParseDWG;

        public frmProgressBar()
        {
            InitializeComponent();
        }

        // Form overrides dispose to clean up the component list.
        [global::System.Diagnostics.DebuggerNonUserCode()]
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
        [global::System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(frmProgressBar));
            pfParseDWG = new global::System.Windows.Forms.ProgressBar();
            SuspendLayout();
            // 
            // pfParseDWG
            // 
            pfParseDWG.Location = new global::System.Drawing.Point(20, 30);
            pfParseDWG.Name = "pfParseDWG";
            pfParseDWG.Size = new global::System.Drawing.Size(515, 37);
            pfParseDWG.TabIndex = 0;
            AutoScaleDimensions = new global::System.Drawing.SizeF(8.0f, 16.0f);
            AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new global::System.Drawing.Size(556, 89);
            Controls.Add(pfParseDWG);
            Icon = (global::System.Drawing.Icon)resources.GetObject("$this.Icon");
            Name = "frmProgressBar";
            Text = "DWG Linework Import for Revit";
            ResumeLayout(false);
        }

        public virtual global::System.Windows.Forms.ProgressBar pfParseDWG
        {
            get
            {
                return _pfParseDWG;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _pfParseDWG = value;
            }
        }
    }
}
