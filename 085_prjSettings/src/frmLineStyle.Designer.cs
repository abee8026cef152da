using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic.CompilerServices;
using prjSettings.Common.MultilangManagerNS;

namespace prjSettings
{
	[DesignerGenerated()]
	public partial class frmLineStyle : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		public frmLineStyle(Autodesk.Revit.DB.Document docum)
		{
			Load += frmLineStyle_Load;
			folderPath = "LineStyleSelect";
			doc = docum;
			prjSettings.Common.MultilangManagerNS.MultiLangManager.Init();
			Text = MultiLangManager.GetValue(MultiLangKey.mlkSelectLine);

			InitializeComponent();
			IsProjectionline = false;
		}
		public frmLineStyle(Autodesk.Revit.DB.Document docum, string strLineStyle)
		{
			Load += frmLineStyle_Load;
			folderPath = "LineStyleSelect";
			doc = docum;
			prjSettings.Common.MultilangManagerNS.MultiLangManager.Init();
			Text = MultiLangManager.GetValue(MultiLangKey.mlkSelectLineStyle);
			InitializeComponent();
			IsProjectionline = true;
			_strLineStyleValue = strLineStyle;
		}

		//Форма переопределяет dispose для очистки списка компонентов.
		[DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (components != null)
						components.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		//Является обязательной для конструктора форм Windows Forms.
		//Для ее изменения используйте конструктор форм Windows Form.  
		//Не изменяйте ее в редакторе исходного кода.
		[DebuggerStepThrough()]
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmLineStyle));
			btnOk = new System.Windows.Forms.Button();
			btnCancel = new System.Windows.Forms.Button();
			lbLineStyle = new System.Windows.Forms.Label();
			cmbLineStyle = new System.Windows.Forms.ComboBox();
			GroupBox1 = new System.Windows.Forms.GroupBox();
			GroupBox1.SuspendLayout();
			this.SuspendLayout();

			btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			btnOk.Font = new System.Drawing.Font(StringTable.GetString(20384), NumericTable.GetSingle(0));
			btnOk.Location = new System.Drawing.Point(NumericTable.GetInt32(8), NumericTable.GetInt32(9));
			btnOk.Name = StringTable.GetString(20004);
			btnOk.Size = new System.Drawing.Size(NumericTable.GetInt32(10), NumericTable.GetInt32(11));
			btnOk.TabIndex = NumericTable.GetInt32(3);
			btnOk.Text = StringTable.GetString(20360);
			btnOk.UseVisualStyleBackColor = true;

			btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			btnCancel.Font = new System.Drawing.Font(StringTable.GetString(20384), NumericTable.GetSingle(0));
			btnCancel.Location = new System.Drawing.Point(NumericTable.GetInt32(12), NumericTable.GetInt32(9));
			btnCancel.Name = StringTable.GetString(19988);
			btnCancel.Size = new System.Drawing.Size(NumericTable.GetInt32(10), NumericTable.GetInt32(11));
			btnCancel.TabIndex = 2;
			btnCancel.Text = StringTable.GetString(20450);
			btnCancel.UseVisualStyleBackColor = true;

			lbLineStyle.AutoSize = true;
			lbLineStyle.Font = new System.Drawing.Font(StringTable.GetString(20384), NumericTable.GetSingle(0));
			lbLineStyle.Location = new System.Drawing.Point(NumericTable.GetInt32(13), NumericTable.GetInt32(14));
			lbLineStyle.Name = StringTable.GetString(20023);
			lbLineStyle.Size = new System.Drawing.Size(NumericTable.GetInt32(15), NumericTable.GetInt32(14));
			lbLineStyle.TabIndex = NumericTable.GetInt32(16);
			lbLineStyle.Text = StringTable.GetString(20157);

			cmbLineStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			cmbLineStyle.Font = new System.Drawing.Font(StringTable.GetString(20384), NumericTable.GetSingle(0));
			cmbLineStyle.FormattingEnabled = true;
			cmbLineStyle.Location = new System.Drawing.Point(NumericTable.GetInt32(17), NumericTable.GetInt32(18));
			cmbLineStyle.Name = StringTable.GetString(20308);
			cmbLineStyle.Size = new System.Drawing.Size(NumericTable.GetInt32(19), NumericTable.GetInt32(20));
			cmbLineStyle.TabIndex = 1;

			GroupBox1.Controls.Add(cmbLineStyle);
			GroupBox1.Controls.Add(lbLineStyle);
			GroupBox1.Location = new System.Drawing.Point(NumericTable.GetInt32(12), NumericTable.GetInt32(21));
			GroupBox1.Name = StringTable.GetString(20066);
			GroupBox1.Size = new System.Drawing.Size(NumericTable.GetInt32(22), NumericTable.GetInt32(23));
			GroupBox1.TabIndex = NumericTable.GetInt32(24);
			GroupBox1.TabStop = false;

			AcceptButton = btnOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(NumericTable.GetSingle(1), NumericTable.GetSingle(2));
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = btnCancel;
			ClientSize = new System.Drawing.Size(NumericTable.GetInt32(25), NumericTable.GetInt32(26));
			this.Controls.Add(btnCancel);
			this.Controls.Add(GroupBox1);
			this.Controls.Add(btnOk);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(StringTable.GetString(20475));
			Icon = prjSettings.Common.MultilangManagerNS.MultiLangManager.GetIcon();
			MaximizeBox = false;
			MinimizeBox = false;
			this.Name = StringTable.GetString(20040);
			Text = StringTable.GetString(20063);
			GroupBox1.ResumeLayout(false);
			GroupBox1.PerformLayout();
			this.ResumeLayout(false);
		}

		internal virtual System.Windows.Forms.Button btnOk
		{
			get
			{
				return _btnOk;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				EventHandler handler = btnOk_Click;
				if (_btnOk != null)
				{
					_btnOk.Click -= handler;
				}

				_btnOk = value;
				if (_btnOk != null)
				{
					_btnOk.Click += handler;
				}
			}
		}

		internal virtual System.Windows.Forms.Button btnCancel
		{
			get
			{
				return _btnCancel;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_btnCancel = value;
			}
		}

		internal virtual System.Windows.Forms.Label lbLineStyle
		{
			get
			{
				return _lbLineStyle;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_lbLineStyle = value;
			}
		}

		internal virtual System.Windows.Forms.ComboBox cmbLineStyle
		{
			get
			{
				return _cmbLineStyle;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_cmbLineStyle = value;
			}
		}

		internal virtual System.Windows.Forms.GroupBox GroupBox1
		{
			get
			{
				return _GroupBox1;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_GroupBox1 = value;
			}
		}
		private string folderPath;
		private Autodesk.Revit.DB.Document doc;
        public string lineId;
        private bool IsProjectionline;
		private System.Windows.Forms.Button _btnOk;
		private System.Windows.Forms.Button _btnCancel;
		private System.Windows.Forms.Label _lbLineStyle;
		private System.Windows.Forms.ComboBox _cmbLineStyle;
		private System.Windows.Forms.GroupBox _GroupBox1;
		private string _strLineStyleValue;

		public string strLineStyleValue
		{
			get
			{
				return cmbLineStyle.Text;
			}
			set
			{
                cmbLineStyle.Text = value;
            }
        }

        private void btnOk_Click(System.Object sender, System.EventArgs e)
        {
            if (!IsProjectionline)
                clReestrParam.saveValueToReestr("LineStyle", folderPath, cmbLineStyle.Text);
            lineId = cmbLineStyle.Text;
        }

        private void frmLineStyle_Load(System.Object sender, System.EventArgs e)
        {
            string strLineStyle = default;
            lbLineStyle.Text = prjSettings.Common.MultilangManagerNS.MultiLangManager.GetValue(MultiLangKey.MPGroupFormTitle);
            btnOk.Text = prjSettings.Common.MultilangManagerNS.MultiLangManager.GetValue(MultiLangKey.mlkOk);
            btnCancel.Text = prjSettings.Common.MultilangManagerNS.MultiLangManager.GetValue(MultiLangKey.mlkCancel);
            fillCombo();
            if (IsProjectionline == false)
            {
                strLineStyle = clReestrParam.GetValue("LineStyle", folderPath, "");
            }
            else if ((_strLineStyleValue ?? "") != "")
            {
                strLineStyle = _strLineStyleValue;
            }
            if (cmbLineStyle.Items.Count > 0)
            {
                cmbLineStyle.Text = Conversions.ToString(cmbLineStyle.Items[0]);
            }

            int iCount = checked(cmbLineStyle.Items.Count - 1);
            int i = 0;
            while (i <= iCount)
            {
                    if (Operators.ConditionalCompareObjectEqual(cmbLineStyle.Items[i], strLineStyle, false))
                    {
                    cmbLineStyle.Text = Conversions.ToString(cmbLineStyle.Items[i]);
                    break;
                }

                checked
                {
                    i += 1;
                }
            }
        }

        public void fillCombo()
        {
            //  создать любую линию, получить ее LineStyleId и полуить его имя
            foreach (string s_LineStyleId in LineStyleNamesGet())
                cmbLineStyle.Items.Add(s_LineStyleId);
            cmbLineStyle.Sorted = true;
        }

        private List<string> LineStyleNamesGet()
        {
            Autodesk.Revit.DB.Plane plane = null;
            Autodesk.Revit.DB.SketchPlane sketchPlane;
            Autodesk.Revit.DB.Line line = null;
            var styleIdNames = new List<string>();
            Autodesk.Revit.DB.Transaction myTrans = new Autodesk.Revit.DB.Transaction(doc, MultiLangManager.GetValue(MultiLangKey.mlkNew));
            Autodesk.Revit.DB.View myView = doc.ActiveView;
            try
            {
                myTrans.Start();
                plane = Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(Autodesk.Revit.DB.XYZ.BasisZ, Autodesk.Revit.DB.XYZ.Zero);
                sketchPlane = Autodesk.Revit.DB.SketchPlane.Create(doc, plane);
                line = Autodesk.Revit.DB.Line.CreateBound(Autodesk.Revit.DB.XYZ.Zero, Autodesk.Revit.DB.XYZ.BasisX) as Autodesk.Revit.DB.Line;
                var detailCurve = doc.Create.NewModelCurve(line, sketchPlane) as Autodesk.Revit.DB.ModelCurve;
                ICollection<Autodesk.Revit.DB.ElementId> objectStyleIds = detailCurve.GetLineStyleIds();

                // получаем все имена стилей
                foreach (Autodesk.Revit.DB.ElementId lineStyleId in objectStyleIds)
                {
                    Autodesk.Revit.DB.Element elem = doc.GetElement(lineStyleId);
                    styleIdNames.Add(elem.Name);
                }

                myTrans.RollBack();
            }
            catch (Exception ex)
            {
                myTrans.RollBack();
            }
            return styleIdNames;
        }
    }
}
