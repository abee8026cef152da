namespace prjShapeProgress
{
    public partial class frmProgress : System.Windows.Forms.Form
    {

        //Form overrides dispose to clean up the component list.
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components is object)
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        //Required by the Windows Form Designer
        private System.ComponentModel.IContainer components;

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(frmProgress));
            gbReadData = new System.Windows.Forms.GroupBox();
            lbReadTopolines = new System.Windows.Forms.Label();
            prbTopo = new System.Windows.Forms.ProgressBar();
            prbRead = new System.Windows.Forms.ProgressBar();
            lbReadSurface = new System.Windows.Forms.Label();
            gbСalculation = new System.Windows.Forms.GroupBox();
            prbCalculating = new System.Windows.Forms.ProgressBar();
            lbCalculation = new System.Windows.Forms.Label();
            prbAddPoints = new System.Windows.Forms.ProgressBar();
            lbPoints = new System.Windows.Forms.Label();
            gbAdd = new System.Windows.Forms.GroupBox();
            prbAddSplitLines = new System.Windows.Forms.ProgressBar();
            lbSplitLines = new System.Windows.Forms.Label();
            btnCancel = new System.Windows.Forms.Button();
            gbReadData.SuspendLayout();
            gbСalculation.SuspendLayout();
            gbAdd.SuspendLayout();
            SuspendLayout();
            // 
            // gbReadData
            // 
            gbReadData.Controls.Add(lbReadTopolines);
            gbReadData.Controls.Add(prbTopo);
            gbReadData.Controls.Add(lbReadSurface);
            gbReadData.Controls.Add(prbRead);
            gbReadData.Font = new System.Drawing.Font("Century Gothic", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
            gbReadData.Location = new System.Drawing.Point(5, 5);
            gbReadData.Name = "gbReadData";
            gbReadData.Size = new System.Drawing.Size(290, 75);
            gbReadData.TabIndex = 0;
            gbReadData.TabStop = false;
            gbReadData.Text = "Чтение данных";
            // 
            // lbReadTopolines
            // 
            lbReadTopolines.AutoSize = true;
            lbReadTopolines.Font = new System.Drawing.Font("Century Gothic", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            lbReadTopolines.Location = new System.Drawing.Point(6, 14);
            lbReadTopolines.Name = "lbReadTopolines";
            lbReadTopolines.Size = new System.Drawing.Size(257, 16);
            lbReadTopolines.TabIndex = 3;
            lbReadTopolines.Text = "Чтение топографических линий";
            lbReadTopolines.Visible = false;
            // 
            // prbTopo
            // 
            prbTopo.Location = new System.Drawing.Point(17, 18);
            prbTopo.Name = "prbTopo";
            prbTopo.Size = new System.Drawing.Size(260, 20);
            prbTopo.TabIndex = 2;
            // 
            // prbRead
            // 
            prbRead.Location = new System.Drawing.Point(17, 48);
            prbRead.Name = "prbRead";
            prbRead.Size = new System.Drawing.Size(260, 20);
            prbRead.TabIndex = 1;
            prbRead.Visible = false;
            // 
            // lbReadSurface
            // 
            lbReadSurface.AutoSize = true;
            lbReadSurface.Font = new System.Drawing.Font("Century Gothic", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            lbReadSurface.Location = new System.Drawing.Point(6, 44);
            lbReadSurface.Name = "lbReadSurface";
            lbReadSurface.Size = new System.Drawing.Size(233, 16);
            lbReadSurface.TabIndex = 0;
            lbReadSurface.Text = "Чтение плана поверхности";
            lbReadSurface.Visible = false;
            // 
            // gbСalculation
            // 
            gbСalculation.Controls.Add(prbCalculating);
            gbСalculation.Controls.Add(lbCalculation);
            gbСalculation.Font = new System.Drawing.Font("Century Gothic", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
            gbСalculation.Location = new System.Drawing.Point(5, 95);
            gbСalculation.Name = "gbСalculation";
            gbСalculation.Size = new System.Drawing.Size(290, 55);
            gbСalculation.TabIndex = 26;
            gbСalculation.TabStop = false;
            gbСalculation.Text = "Вычисление";
            // 
            // prbCalculating
            // 
            prbCalculating.Location = new System.Drawing.Point(17, 27);
            prbCalculating.Name = "prbCalculating";
            prbCalculating.Size = new System.Drawing.Size(260, 20);
            prbCalculating.TabIndex = 2;
            // 
            // lbCalculation
            // 
            lbCalculation.AutoSize = true;
            lbCalculation.Font = new System.Drawing.Font("Century Gothic", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            lbCalculation.Location = new System.Drawing.Point(7, 28);
            lbCalculation.Name = "lbCalculation";
            lbCalculation.Size = new System.Drawing.Size(211, 16);
            lbCalculation.TabIndex = 0;
            lbCalculation.Text = "Вычисление координат точек";
            // 
            // prbAddPoints
            // 
            prbAddPoints.Location = new System.Drawing.Point(17, 29);
            prbAddPoints.Name = "prbAddPoints";
            prbAddPoints.Size = new System.Drawing.Size(260, 20);
            prbAddPoints.TabIndex = 2;
            // 
            // lbPoints
            // 
            lbPoints.AutoSize = true;
            lbPoints.Font = new System.Drawing.Font("Century Gothic", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            lbPoints.Location = new System.Drawing.Point(7, 30);
            lbPoints.Name = "lbPoints";
            lbPoints.Size = new System.Drawing.Size(28, 16);
            lbPoints.TabIndex = 0;
            lbPoints.Text = "Точки";
            // 
            // gbAdd
            // 
            gbAdd.Controls.Add(prbAddSplitLines);
            gbAdd.Controls.Add(prbAddPoints);
            gbAdd.Controls.Add(lbSplitLines);
            gbAdd.Controls.Add(lbPoints);
            gbAdd.Font = new System.Drawing.Font("Century Gothic", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
            gbAdd.Location = new System.Drawing.Point(5, 160);
            gbAdd.Name = "gbAdd";
            gbAdd.Size = new System.Drawing.Size(290, 75);
            gbAdd.TabIndex = 34;
            gbAdd.TabStop = false;
            gbAdd.Text = "Добавление на вид";
            // 
            // prbAddSplitLines
            // 
            prbAddSplitLines.Location = new System.Drawing.Point(17, 49);
            prbAddSplitLines.Name = "prbAddSplitLines";
            prbAddSplitLines.Size = new System.Drawing.Size(260, 20);
            prbAddSplitLines.TabIndex = 4;
            // 
            // lbSplitLines
            // 
            lbSplitLines.AutoSize = true;
            lbSplitLines.Font = new System.Drawing.Font("Century Gothic", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            lbSplitLines.Location = new System.Drawing.Point(7, 50);
            lbSplitLines.Name = "lbSplitLines";
            lbSplitLines.Size = new System.Drawing.Size(115, 16);
            lbSplitLines.TabIndex = 3;
            lbSplitLines.Text = "Фрагменты линий";
            // 
            // btnCancel
            // 
            btnCancel.Location = new System.Drawing.Point(220, 233);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(80, 20);
            btnCancel.TabIndex = 27;
            btnCancel.Text = "Отмена";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // frmProgress
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(306, 262);
            Controls.Add(btnCancel);
            Controls.Add(gbAdd);
            Controls.Add(gbСalculation);
            Controls.Add(gbReadData);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            Icon = Common.MultilangManagerNS.MultiLangManager.GetIcon();
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmProgress";
            StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            Text = "Выполняется...";
            TopMost = true;
            gbReadData.ResumeLayout(false);
            gbReadData.PerformLayout();
            gbСalculation.ResumeLayout(false);
            gbСalculation.PerformLayout();
            gbAdd.ResumeLayout(false);
            gbAdd.PerformLayout();
            ResumeLayout(false);
        }

        internal virtual System.Windows.Forms.GroupBox gbReadData { get; set; }
        internal virtual System.Windows.Forms.Label lbReadSurface { get; set; }
        internal virtual System.Windows.Forms.Label lbReadTopolines { get; set; }
        internal virtual System.Windows.Forms.GroupBox gbСalculation { get; set; }
        internal virtual System.Windows.Forms.Label lbCalculation { get; set; }
        internal virtual System.Windows.Forms.Label lbPoints { get; set; }
        internal virtual System.Windows.Forms.GroupBox gbAdd { get; set; }
        internal virtual System.Windows.Forms.Label lbSplitLines { get; set; }
        public virtual System.Windows.Forms.ProgressBar prbRead { get; set; }
        public virtual System.Windows.Forms.ProgressBar prbTopo { get; set; }
        public virtual System.Windows.Forms.ProgressBar prbCalculating { get; set; }
        public virtual System.Windows.Forms.ProgressBar prbAddPoints { get; set; }
        public virtual System.Windows.Forms.ProgressBar prbAddSplitLines { get; set; }

        private System.Windows.Forms.Button _btnCancel;

        internal virtual System.Windows.Forms.Button btnCancel
        {
            get
            {
                return _btnCancel;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                if (_btnCancel != null)
                {
                    _btnCancel.Click -= Button1_Click;
                }

                _btnCancel = value;
                if (_btnCancel != null)
                {
                    _btnCancel.Click += Button1_Click;
                }
            }
        }
    }
}
