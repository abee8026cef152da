/*
 * A Windows Forms dialog lets the user pick one Revit element from the list passed to the
 * constructor. The list is stored there and turned into combo-box entries only when the form
 * loads. Each entry is a FamilyItem that carries the element's ElementId and the text shown for
 * it. After the dialog closes, callers read SelectedElementId, which is null when nothing is
 * chosen. Controls are reached through getter and setter methods, and the button setters move the
 * Click handlers onto each new button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using MultiLan;
using Point = System.Drawing.Point;

namespace Cls_ChooseFamily
{
	/// <summary>
	/// Форма ChooseFamily_form.
	/// </summary>
	[DesignerGenerated]
	public class frmChooseFamily : global::System.Windows.Forms.Form
	{
		private IContainer components;

		private ComboBox _cbMain;

		private Button _btnOK;

		private Button _btnCancel;

		private Label _lblMain;

		private List<global::Autodesk.Revit.DB.Element> lstElements;

		public frmChooseFamily(List<global::Autodesk.Revit.DB.Element> lst)
		{
			// Subscribing before lstElements is assigned is harmless, because Load fires only when
			// the form is shown.
			base.Load += this.frmChooseFormFamily_Load;
			this.InitializeComponent();
			this.lstElements = lst;
		}

		public global::Autodesk.Revit.DB.ElementId SelectedElementId
		{
			get
			{
				global::Autodesk.Revit.DB.ElementId result;
				// Tries SelectedValue first; if that is null, it falls back to the item at
				// SelectedIndex, and it returns null when the list is empty or no item is
				// selected.
				if (!Information.IsNothing(RuntimeHelpers.GetObjectValue(this.FamilyComboBox().SelectedValue)))
				{
					result = ((frmChooseFamily.FamilyItem)this.FamilyComboBox().SelectedValue).ElementRef;
				}
				else if (this.FamilyComboBox().Items.Count == 0)
				{
					result = null;
				}
				else if (this.FamilyComboBox().SelectedIndex == -1)
				{
					result = null;
				}
				else
				{
					result = ((frmChooseFamily.FamilyItem)this.FamilyComboBox().Items[this.FamilyComboBox().SelectedIndex]).ElementRef;
				}
				return result;
			}
			set
			{
				global::Autodesk.Revit.DB.ElementId d = (global::Autodesk.Revit.DB.ElementId)this.FamilyComboBox().SelectedValue;
			}
		}

		private void frmChooseFormFamily_Load(object sender, EventArgs e)
		{
			this.Icon = ResourceConfigurator.WinIcon;
			// Translated captions overwrite the designer texts, so the OK button shows the
			// translation of "Принять", not the designer's "Выбрать".
			Text = Translator.GetTranslator().Translate("Выбор семейства");
			PromptLabel().Text = Translator.GetTranslator().Translate("Семейство:");
			CancelButton().Text = Translator.GetTranslator().Translate("Отмена");
			OkButton().Text = Translator.GetTranslator().Translate("Принять");
			foreach (global::Autodesk.Revit.DB.Element element in this.lstElements)
			{
				frmChooseFamily.FamilyItem value = new frmChooseFamily.FamilyItem(element);
				this.FamilyComboBox().Items.Add(value);
			}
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
			ComponentResourceManager resources = new ComponentResourceManager(typeof(frmChooseFamily));
			this.SetFamilyComboBox(new ComboBox());
			this.SetOkButton(new Button());
			this.SetCancelButton(new Button());
			this.SetPromptLabel(new Label());
			this.SuspendLayout();
			this.FamilyComboBox().Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.FamilyComboBox().DropDownStyle = ComboBoxStyle.DropDownList;
			this.FamilyComboBox().Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
			this.FamilyComboBox().FormattingEnabled = true;
			this.FamilyComboBox().Location = new Point(12, 30);
			this.FamilyComboBox().Name = "cbMain";
			this.FamilyComboBox().Size = new Size(260, 21);
			this.FamilyComboBox().TabIndex = 0;
			this.OkButton().Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.OkButton().Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
			this.OkButton().Location = new Point(174, 58);
			this.OkButton().Name = "btnOK";
			this.OkButton().Size = new Size(98, 24);
			this.OkButton().TabIndex = 1;
			this.OkButton().Text = "Выбрать";
			this.OkButton().UseVisualStyleBackColor = true;
			this.CancelButton().Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.CancelButton().DialogResult = DialogResult.Cancel;
			this.CancelButton().Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
			this.CancelButton().Location = new Point(12, 58);
			this.CancelButton().Name = "btnCancel";
			this.CancelButton().Size = new Size(98, 24);
			this.CancelButton().TabIndex = 2;
			this.CancelButton().Text = "Отмена";
			this.CancelButton().UseVisualStyleBackColor = true;
			this.PromptLabel().AutoSize = true;
			this.PromptLabel().Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
			this.PromptLabel().Location = new Point(12, 9);
			this.PromptLabel().Name = "lblMain";
			this.PromptLabel().Size = new Size(36, 13);
			this.PromptLabel().TabIndex = 3;
			this.PromptLabel().Text = "Семейство:";
			this.AcceptButton = this.OkButton();
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.CancelButton();
			base.ClientSize = new Size(284, 90);
			base.Controls.Add(this.PromptLabel());
			base.Controls.Add(this.CancelButton());
			base.Controls.Add(this.OkButton());
			base.Controls.Add(this.FamilyComboBox());
			base.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.Icon = (Icon)resources.GetObject("$this.Icon");
			base.MaximizeBox = false;
			base.Name = "frmChooseFamily";
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Выбор семейства";
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		internal virtual ComboBox FamilyComboBox()
		{
			return this._cbMain;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal virtual void SetFamilyComboBox(ComboBox value)
		{
			this._cbMain = value;
		}

		internal virtual Button OkButton()
		{
			return this._btnOK;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal virtual void SetOkButton(Button value)
		{
			// Removing the handler from the old button before adding it to the new one leaves
			// btnOK_Click attached only to the current button. Delegate equality lets this fresh
			// EventHandler remove the one added earlier.
			EventHandler value2 = new EventHandler(this.btnOK_Click);
			Button btnOK = this._btnOK;
			if (btnOK != null)
			{
				btnOK.Click -= value2;
			}
			this._btnOK = value;
			btnOK = this._btnOK;
			if (btnOK != null)
			{
				btnOK.Click += value2;
			}
		}

		internal virtual new Button CancelButton()
		{
			return this._btnCancel;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal virtual void SetCancelButton(Button value)
		{
			EventHandler value2 = new EventHandler(this.btnCancel_Click);
			Button btnCancel = this._btnCancel;
			if (btnCancel != null)
			{
				btnCancel.Click -= value2;
			}
			this._btnCancel = value;
			btnCancel = this._btnCancel;
			if (btnCancel != null)
			{
				btnCancel.Click += value2;
			}
		}

		internal virtual Label PromptLabel()
		{
			return this._lblMain;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal virtual void SetPromptLabel(Label value)
		{
			this._lblMain = value;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// Only the list's presence is checked, not the selection, so the dialog can close with
			// DialogResult.OK while SelectedElementId is null.
			if (!Information.IsNothing(this.lstElements))
			{
				base.DialogResult = DialogResult.OK;
				base.Close();
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			// The designer gave this button DialogResult.Cancel, so the form reports Cancel when
			// it closes this way.
			base.Close();
		}

		private sealed class FamilyItem
		{
			public FamilyItem(Element elem)
			{
				this.ElementRef = elem.Id;
				this.memStr = elem.Name;
				// Only elements whose exact runtime type is FamilySymbol get a label built from
				// the family and type names; all others show elem.Name.
				if (elem.GetType() == typeof(FamilySymbol))
				{
					FamilySymbol familySymbol = (FamilySymbol)elem;
					this.memStr = ProjectRegistryHelpers.BuildKeyPath(familySymbol.FamilyName, familySymbol.Name);
				}
			}

			public override string ToString()
			{
				return this.memStr;
			}

			public ElementId ElementRef;

			private string memStr;
		}
	}
}
