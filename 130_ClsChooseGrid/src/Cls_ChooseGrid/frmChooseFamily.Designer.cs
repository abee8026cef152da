namespace Cls_ChooseGrid;
    [global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
    public partial class frmChooseFamily : global::System.Windows.Forms.Form
    {
        //Form overrides dispose to clean up the component list.
        [global::System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components is not null)
                {
                    components.Dispose( );
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        //Required by the Windows Form Designer

        private global::System.ComponentModel.IContainer components;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("cmbFamily")]
        private global::System.Windows.Forms.ComboBox _cmbFamily;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("btnOk")]
        private global::System.Windows.Forms.Button _btnOk;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("btnCancel")]
        private global::System.Windows.Forms.Button _btnCancel;

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("lbGridType")]
        private global::System.Windows.Forms.Label _lbGridType;

        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
    [global::System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            var resources = new global::System.ComponentModel.ComponentResourceManager(typeof(frmChooseFamily));
            cmbFamily = new global::System.Windows.Forms.ComboBox();
            btnOk = new global::System.Windows.Forms.Button();
            btnCancel = new global::System.Windows.Forms.Button();
            lbGridType = new global::System.Windows.Forms.Label();
            SuspendLayout();
            // 
            // cmbFamily
            // 
            cmbFamily.Anchor = (global::System.Windows.Forms.AnchorStyles)(global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Left | global::System.Windows.Forms.AnchorStyles.Right);
            cmbFamily.DropDownStyle = global::System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbFamily.FormattingEnabled = true;
            cmbFamily.Location = new global::System.Drawing.Point(13, 30);
            cmbFamily.Name = "cmbFamily";
            cmbFamily.Size = new global::System.Drawing.Size(409, 23);
            cmbFamily.TabIndex = 0;
            // 
            // btnOk
            // 
            btnOk.Anchor = (global::System.Windows.Forms.AnchorStyles)(global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Right);
            btnOk.Font = new global::System.Drawing.Font("Consolas", 11.25f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point);
            btnOk.Location = new global::System.Drawing.Point(262, 72);
            btnOk.Name = "btnOk";
            btnOk.Size = new global::System.Drawing.Size(75, 23);
            btnOk.TabIndex = 1;
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = (global::System.Windows.Forms.AnchorStyles)(global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Right);
            btnCancel.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Font = new global::System.Drawing.Font("Consolas", 11.25f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point);
            btnCancel.Location = new global::System.Drawing.Point(13, 72);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new global::System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // lbGridType
            // 
            lbGridType.AutoSize = true;
            lbGridType.Font = new global::System.Drawing.Font("Consolas", 11.25f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point);
            lbGridType.Location = new global::System.Drawing.Point(13, 9);
            lbGridType.Name = "lbGridType";
            lbGridType.Size = new global::System.Drawing.Size(145, 18);
            lbGridType.TabIndex = 3;
            lbGridType.Text = "Tên Family Gridlines:";
            // 
            // frmChooseFamily
            // 
            AcceptButton = btnOk;
            AutoScaleDimensions = new global::System.Drawing.SizeF(7f, 17f);
            AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new global::System.Drawing.Size(430, 100);
            Controls.Add(lbGridType);
            Controls.Add(btnCancel);
            Controls.Add(btnOk);
            Controls.Add(cmbFamily);
            Icon = (global::System.Drawing.Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MaximumSize = new global::System.Drawing.Size(450, 140);
            MinimizeBox = false;
            MinimumSize = new global::System.Drawing.Size(450, 140);
            Name = "frmChooseFamily";
            StartPosition = global::System.Windows.Forms.FormStartPosition.Manual;
            Text = "Chọn Family Gridlines...";
            ResumeLayout(false);
            PerformLayout();
        }

        internal virtual global::System.Windows.Forms.ComboBox cmbFamily
        {
            get
            {
                return _cmbFamily;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _cmbFamily = value;
            }
        }

        internal virtual global::System.Windows.Forms.Button btnOk
        {
            get
            {
                return _btnOk;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                global::System.EventHandler eventClick = btnOk_Click;
                if (_btnOk is not null)
                {
                    _btnOk.Click -= eventClick;
                }

                _btnOk = value;
                if (_btnOk is not null)
                {
                    _btnOk.Click += eventClick;
                }
            }
        }

        internal virtual global::System.Windows.Forms.Button btnCancel
        {
            get
            {
                return _btnCancel;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                global::System.EventHandler eventClick = btnCancel_Click;
                if (_btnCancel is not null)
                {
                    _btnCancel.Click -= eventClick;
                }

                _btnCancel = value;
                if (_btnCancel is not null)
                {
                    _btnCancel.Click += eventClick;
                }
            }
        }

        internal virtual global::System.Windows.Forms.Label lbGridType
        {
            get
            {
                return _lbGridType;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _lbGridType = value;
            }
        }

    }
