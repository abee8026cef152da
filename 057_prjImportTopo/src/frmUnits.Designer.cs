using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace prjImportTopo
{
	[DesignerGenerated()]
	public class FrmUnits : Form
	{
		private IContainer components;

		private Label _lbOneUnit;

		private ComboBox _cmbUnit;

		private Button _btnCancel;

		private Button _btnOk;

		private int m_UnitValue;

		public FrmUnits()
		{
			this.Load += new EventHandler(this.frmUnits_Load);
			this.InitializeComponent();
		}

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

		[DebuggerStepThrough()]
		private void InitializeComponent()
		{
			this.lbOneUnit = new Label();
			this.cmbUnit = new ComboBox();
			this.btnCancel = new Button();
			this.btnOk = new Button();
			this.SuspendLayout();
			// 
			// lbOneUnit
			// 
			this.lbOneUnit.AutoSize = true;
			this.lbOneUnit.Location = new Point(13, 15);
			this.lbOneUnit.Name = "lbOneUnit";
			this.lbOneUnit.Size = new Size(150, 13);
			this.lbOneUnit.TabIndex = 0;
			this.lbOneUnit.Text = "Единицы измерения файла:";
			// 
			// cmbUnit
			// 
			this.cmbUnit.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbUnit.FormattingEnabled = true;
			this.cmbUnit.Location = new Point(13, 40);
			this.cmbUnit.Name = "cmbUnit";
			this.cmbUnit.Size = new Size(220, 21);
			this.cmbUnit.TabIndex = 1;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btnCancel.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0xCC);
			this.btnCancel.Location = new Point(12, 76);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(98, 24);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Отменить";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnOk
			// 
			this.btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnOk.DialogResult = DialogResult.OK;
			this.btnOk.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0xCC);
			this.btnOk.Location = new Point(135, 76);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new Size(98, 24);
			this.btnOk.TabIndex = 3;
			this.btnOk.Text = "ОК";
			this.btnOk.UseVisualStyleBackColor = true;
			// 
			// frmUnits
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(245, 115);
			this.Controls.Add(this.cmbUnit);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.lbOneUnit);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmUnits";
			this.ShowIcon = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "Импорт Топоповерхности";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		internal virtual Label lbOneUnit
		{
			get { return _lbOneUnit; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set { _lbOneUnit = value; }
		}

		internal virtual ComboBox cmbUnit
		{
			get { return _cmbUnit; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set { _cmbUnit = value; }
		}

		internal virtual Button btnCancel
		{
			get { return _btnCancel; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set
			{
				EventHandler handler = new EventHandler(this.btnCancel_Click);
				if (_btnCancel != null)
				{
					_btnCancel.Click -= handler;
				}
				_btnCancel = value;
				if (_btnCancel != null)
				{
					_btnCancel.Click += handler;
				}
			}
		}

		internal virtual Button btnOk
		{
			get { return _btnOk; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set
			{
				EventHandler handler = new EventHandler(this.btnOk_Click);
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

		private void frmUnits_Load(object sender, EventArgs e)
		{
			this.Text = My.Resources.langu.captionFormat;
			this.lbOneUnit.Text = My.Resources.langu.lbOneUnitText;
			this.btnCancel.Text = My.Resources.langu.btnCancelText;
			this.btnOk.Text = My.Resources.langu.btnOkText;
			this.cmbUnit.DisplayMember = "Text";
			this.cmbUnit.Items.Add(new MyItem(My.Resources.langu.CentimetersText, 1));
			this.cmbUnit.Items.Add(new MyItem(My.Resources.langu.FeetText, 4));
			this.cmbUnit.Items.Add(new MyItem(My.Resources.langu.InchesText, 5));
			MyItem itemM = new MyItem(My.Resources.langu.MetersText, 3);
			this.cmbUnit.Items.Add(itemM);
			this.cmbUnit.Items.Add(new MyItem(My.Resources.langu.MilimetersText, 0));

			this.cmbUnit.SelectedItem = itemM;
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			MyItem item = (MyItem)this.cmbUnit.SelectedItem;
			this.m_UnitValue = item.Value;
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{

		}

		public int UnitValue
		{
			get { return m_UnitValue; }
			set { m_UnitValue = value; }
		}

		public class MyItem
		{
			private string m_Text;

			private int m_Value;


			public MyItem(string text, int value)
			{
				m_Text = text;
				m_Value = value;
			}

			public string Text
			{
				get { return m_Text; }
				set { m_Text = value; }
			}

			public int Value
			{
				get { return m_Value; }
				set { m_Value = value; }
			}
		}
	}
}
