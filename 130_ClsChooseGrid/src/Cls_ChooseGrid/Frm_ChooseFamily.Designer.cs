using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Cls_ChooseGrid;
using Cls_ErrorLog;
using MultiLan;
using WindowLocationProviderNS;
namespace Cls_ChooseGrid
{
	[global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated]
	public partial class Frm_ChooseFamily : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		private string MeName;

		private Cls_ErrorLog.Cls_ErrorLog Log;

		private ElementId _currentDBViewId;
		private Document _dbDocument;
		private Autodesk.Revit.ApplicationServices.Application _application;
		private Autodesk.Revit.UI.UIApplication _uiApplication;

		private Autodesk.Revit.DB.Document Main_Doc;
		private bool _Bln_Ok;
		public bool Bln_IsError;

		private string FolderPath;
		private List<Autodesk.Revit.DB.Element> symlst;
		private double valForward;
		private double valBackward;
		private bool btValidationAreaForward;
		private bool balidationAreaBackward;
		[DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (components != null)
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
		// NOTE: the following procedure is required by the Windows Form Designer
		// It can be modified using the Windows Form Designer.  
		// Do not modify it using the code editor.
		[DebuggerStepThrough()]
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Frm_ChooseFamily));
			this.GrBx_ChooseFamily = new System.Windows.Forms.GroupBox();
			this._cbViews = new System.Windows.Forms.ComboBox();
			this._cbDocuments = new System.Windows.Forms.ComboBox();
			this.Btn_Delete = new System.Windows.Forms.Button();
			this.Btn_Add = new System.Windows.Forms.Button();
			this.LsBx_ChooseGrid = new System.Windows.Forms.ListBox();
			this._elementHostWPF = new System.Windows.Forms.Integration.ElementHost();
			this.Btn_Cancel = new System.Windows.Forms.Button();
			this.Btn_Ok = new System.Windows.Forms.Button();
			GrBx_ChooseFamily.SuspendLayout();
			this.SuspendLayout();
			// 
			// GrBx_ChooseFamily
			// 
			this.GrBx_ChooseFamily.Controls.Add(this._cbViews);
			this.GrBx_ChooseFamily.Controls.Add(this._cbDocuments);
			this.GrBx_ChooseFamily.Controls.Add(this.Btn_Delete);
			this.GrBx_ChooseFamily.Controls.Add(this.Btn_Add);
			this.GrBx_ChooseFamily.Controls.Add(this.LsBx_ChooseGrid);
			this.GrBx_ChooseFamily.Controls.Add(this._elementHostWPF);
			this.GrBx_ChooseFamily.Location = new System.Drawing.Point(19, 6);
			this.GrBx_ChooseFamily.Name = "GrBx_ChooseFamily";
			this.GrBx_ChooseFamily.Size = new System.Drawing.Size(724, 321);
			this.GrBx_ChooseFamily.TabIndex = 5;
			this.GrBx_ChooseFamily.TabStop = false;
			this.GrBx_ChooseFamily.Text = "Choose grid";
			// 
			// _cbViews
			// 
			this._cbViews.FormattingEnabled = true;
			this._cbViews.Location = new System.Drawing.Point(157, 27);
			this._cbViews.Name = "_cbViews";
			this._cbViews.Size = new System.Drawing.Size(277, 21);
			this._cbViews.TabIndex = 9;
			// 
			// _cbDocuments
			// 
			this._cbDocuments.FormattingEnabled = true;
			this._cbDocuments.Location = new System.Drawing.Point(15, 27);
			this._cbDocuments.Name = "_cbDocuments";
			this._cbDocuments.Size = new System.Drawing.Size(628, 21);
			this._cbDocuments.TabIndex = 30;
			this._cbDocuments.Visible = false;
			// 
			// Btn_Delete
			// 
			this.Btn_Delete.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Btn_Delete.Location = new System.Drawing.Point(482, 33);
			this.Btn_Delete.Name = "Btn_Delete";
			this.Btn_Delete.Size = new System.Drawing.Size(34, 35);
			this.Btn_Delete.TabIndex = 36;
			this.Btn_Delete.Text = "<";
			this.Btn_Delete.UseVisualStyleBackColor = true;
			// 
			// Btn_Add
			// 
			this.Btn_Add.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Btn_Add.Location = new System.Drawing.Point(15, 33);
			this.Btn_Add.Name = "Btn_Add";
			this.Btn_Add.Size = new System.Drawing.Size(34, 35);
			this.Btn_Add.TabIndex = 18;
			this.Btn_Add.Text = ">";
			this.Btn_Add.UseVisualStyleBackColor = true;
			// 
			// LsBx_ChooseGrid
			// 
			this.LsBx_ChooseGrid.FormattingEnabled = true;
			this.LsBx_ChooseGrid.Location = new System.Drawing.Point(15, 52);
			this.LsBx_ChooseGrid.Name = "LsBx_ChooseGrid";
			this.LsBx_ChooseGrid.Size = new System.Drawing.Size(387, 264);
			this.LsBx_ChooseGrid.TabIndex = 0;
			// 
			// _elementHostWPF
			// 
			this._elementHostWPF.Location = new System.Drawing.Point(427, 52);
			this._elementHostWPF.Name = "_elementHostWPF";
			this._elementHostWPF.Size = new System.Drawing.Size(277, 264);
			this._elementHostWPF.TabIndex = 37;
			this._elementHostWPF.Text = null;
			this._elementHostWPF.Child = null;
			// 
			// Btn_Cancel
			// 
			this.Btn_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.Btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Btn_Cancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Btn_Cancel.Location = new System.Drawing.Point(19, 333);
			this.Btn_Cancel.Name = "Btn_Cancel";
			this.Btn_Cancel.Size = new System.Drawing.Size(34, 35);
			this.Btn_Cancel.TabIndex = 42;
			this.Btn_Cancel.Text = "Cancel";
			this.Btn_Cancel.UseVisualStyleBackColor = true;
			// 
			// Btn_Ok
			// 
			this.Btn_Ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.Btn_Ok.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Btn_Ok.Location = new System.Drawing.Point(710, 333);
			this.Btn_Ok.Name = "Btn_Ok";
			this.Btn_Ok.Size = new System.Drawing.Size(34, 35);
			this.Btn_Ok.TabIndex = 44;
			this.Btn_Ok.Text = "Ok";
			this.Btn_Ok.UseVisualStyleBackColor = true;
			// 
			// Frm_ChooseFamily
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(765, 382);
			this.Controls.Add(this.Btn_Cancel);
			this.Controls.Add(this.Btn_Ok);
			this.Controls.Add(this.GrBx_ChooseFamily);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Frm_ChooseFamily";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Choose Grid";
			GrBx_ChooseFamily.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		private GroupBox _GrBx_ChooseFamily;
		internal virtual GroupBox GrBx_ChooseFamily
		{
			get
			{
				return _GrBx_ChooseFamily;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_GrBx_ChooseFamily = value;
			}
		}
		private ComboBox __cbViews;

		internal virtual ComboBox _cbViews
		{
			get
			{
				return __cbViews;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				__cbViews = value;
			}
		}

		private ComboBox __cbDocuments;

		internal virtual ComboBox _cbDocuments
		{
			get
			{
				return __cbDocuments;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				__cbDocuments = value;
			}
		}

		private Button _Btn_Delete;

		internal virtual Button Btn_Delete
		{
			get
			{
				return _Btn_Delete;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				EventHandler value1 = Btn_Delete_Click;
				Button tmp = _Btn_Delete;
				if (tmp != null)
				{
					tmp.Click -= value1;
				}

				_Btn_Delete = value;
				tmp = _Btn_Delete;
				if (tmp != null)
				{
					tmp.Click += value1;
				}
			}
		}

		private Button _Btn_Add;

		internal virtual Button Btn_Add
		{
			get
			{
				return _Btn_Add;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				EventHandler value1 = Btn_Add_Click;
				Button tmp = _Btn_Add;
				if (tmp != null)
				{
					tmp.Click -= value1;
				}

				_Btn_Add = value;
				tmp = _Btn_Add;
				if (tmp != null)
				{
					tmp.Click += value1;
				}
			}
		}

		private ListBox _LsBx_ChooseGrid;

		internal virtual ListBox LsBx_ChooseGrid
		{
			get
			{
				return _LsBx_ChooseGrid;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				EventHandler value1 = LsBx_ChooseFamily_SelectedIndexChanged;
				ListBox tmp = _LsBx_ChooseGrid;
				if (tmp != null)
				{
					tmp.SelectedIndexChanged -= value1;
				}

				_LsBx_ChooseGrid = value;
				tmp = _LsBx_ChooseGrid;
				if (tmp != null)
				{
					tmp.SelectedIndexChanged += value1;
				}
			}
		}
		private System.Windows.Forms.Integration.ElementHost __elementHostWPF;

		internal virtual System.Windows.Forms.Integration.ElementHost _elementHostWPF
		{
			get
			{
				return __elementHostWPF;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				__elementHostWPF = value;
			}
		}

		private Button _Btn_Cancel;

		internal virtual Button Btn_Cancel
		{
			get
			{
				return _Btn_Cancel;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				EventHandler value1 = Btn_Cancel_Click;
				Button tmp = _Btn_Cancel;
				if (tmp != null)
				{
					tmp.Click -= value1;
				}

				_Btn_Cancel = value;
				tmp = _Btn_Cancel;
				if (tmp != null)
				{
					tmp.Click += value1;
				}
			}
		}

		private Button _Btn_Ok;

		internal virtual Button Btn_Ok
		{
			get
			{
				return _Btn_Ok;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				EventHandler value1 = Btn_Ok_Click;
				Button tmp = _Btn_Ok;
				if (tmp != null)
				{
					tmp.Click -= value1;
				}

				_Btn_Ok = value;
				tmp = _Btn_Ok;
				if (tmp != null)
				{
					tmp.Click += value1;
				}
			}
		}

		public object OkFlag
		{
			get
			{
				return _Bln_Ok;
			}
		}
	}
}
