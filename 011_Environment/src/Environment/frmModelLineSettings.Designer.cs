using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;

namespace Environment
{
	[DesignerGenerated]
	public partial class frmModelLineSettings : Form
	{
		private IContainer components;
		private GroupBox m_ColorGroup;
		private Label m_ColorLabel;
		private Button m_OkButton;
		private Button m_CancelButton;
		private PictureBox m_ColorPreview;
		private Button m_ColorButton;
		private GroupBox m_TextStyleGroup;
		private ComboBox m_TextStyleComboBox;
		private CheckBox m_EnableCheckBox;

		[DebuggerNonUserCode]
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

		[DebuggerStepThrough]
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmModelLineSettings));
			this.ColorGroup(new System.Windows.Forms.GroupBox());
			this.ColorButton(new System.Windows.Forms.Button());
			this.ColorPreview(new System.Windows.Forms.PictureBox());
			this.ColorLabel(new System.Windows.Forms.Label());
			this.OkButton(new System.Windows.Forms.Button());
			this.CancelButton(new System.Windows.Forms.Button());
			this.TextStyleGroup(new System.Windows.Forms.GroupBox());
			this.TextStyleComboBox(new System.Windows.Forms.ComboBox());
			this.EnableCheckBox(new System.Windows.Forms.CheckBox());
			this.m_ColorGroup.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.m_ColorPreview).BeginInit();
			this.m_TextStyleGroup.SuspendLayout();
			this.SuspendLayout();
			this.m_ColorGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right);
			this.m_ColorGroup.Controls.Add(this.m_ColorButton);
			this.m_ColorGroup.Controls.Add(this.m_ColorPreview);
			this.m_ColorGroup.Controls.Add(this.m_ColorLabel);
			this.m_ColorGroup.Font = new System.Drawing.Font("Calibri", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.m_ColorGroup.Location = new System.Drawing.Point(17, 15);
			this.m_ColorGroup.Margin = new System.Windows.Forms.Padding(4);
			this.m_ColorGroup.Name = "asImageTextNoteIconRect";
			this.m_ColorGroup.Padding = new System.Windows.Forms.Padding(4);
			this.m_ColorGroup.Size = new System.Drawing.Size(301, 76);
			this.m_ColorGroup.TabIndex = 0;
			this.m_ColorGroup.TabStop = false;
			this.m_ColorGroup.Text = "Icon:";
			this.m_ColorButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.m_ColorButton.Location = new System.Drawing.Point(255, 23);
			this.m_ColorButton.Name = "SelectButton";
			this.m_ColorButton.Size = new System.Drawing.Size(39, 32);
			this.m_ColorButton.TabIndex = 5;
			this.m_ColorButton.Text = "...";
			this.m_ColorButton.UseVisualStyleBackColor = true;
			this.m_ColorPreview.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right);
			this.m_ColorPreview.Location = new System.Drawing.Point(65, 23);
			this.m_ColorPreview.Name = "pictureBox";
			this.m_ColorPreview.Size = new System.Drawing.Size(184, 32);
			this.m_ColorPreview.TabIndex = 4;
			this.m_ColorPreview.TabStop = false;
			this.m_ColorLabel.AutoSize = true;
			this.m_ColorLabel.Location = new System.Drawing.Point(17, 38);
			this.m_ColorLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.m_ColorLabel.Name = "asColorLabel";
			this.m_ColorLabel.Size = new System.Drawing.Size(31, 13);
			this.m_ColorLabel.TabIndex = 2;
			this.m_ColorLabel.Text = "Color";
			this.m_OkButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.m_OkButton.Font = new System.Drawing.Font("Calibri", 8.25F);
			this.m_OkButton.Location = new System.Drawing.Point(213, 200);
			this.m_OkButton.Margin = new System.Windows.Forms.Padding(4);
			this.m_OkButton.Name = "asOkButton";
			this.m_OkButton.Size = new System.Drawing.Size(98, 24);
			this.m_OkButton.TabIndex = 1;
			this.m_OkButton.Text = "OK";
			this.m_OkButton.UseVisualStyleBackColor = true;
			this.m_CancelButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_CancelButton.Font = new System.Drawing.Font("Calibri", 8.25F);
			this.m_CancelButton.Location = new System.Drawing.Point(16, 200);
			this.m_CancelButton.Margin = new System.Windows.Forms.Padding(4);
			this.m_CancelButton.Name = "CancelButton";
			this.m_CancelButton.Size = new System.Drawing.Size(98, 24);
			this.m_CancelButton.TabIndex = 2;
			this.m_CancelButton.Text = "Cancel";
			this.m_CancelButton.UseVisualStyleBackColor = true;
			this.m_TextStyleGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right);
			this.m_TextStyleGroup.Controls.Add(this.m_TextStyleComboBox);
			this.m_TextStyleGroup.Font = new System.Drawing.Font("Calibri", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.m_TextStyleGroup.Location = new System.Drawing.Point(17, 97);
			this.m_TextStyleGroup.Margin = new System.Windows.Forms.Padding(0);
			this.m_TextStyleGroup.Name = "asTextNoteType";
			this.m_TextStyleGroup.Padding = new System.Windows.Forms.Padding(0);
			this.m_TextStyleGroup.Size = new System.Drawing.Size(301, 60);
			this.m_TextStyleGroup.TabIndex = 18;
			this.m_TextStyleGroup.TabStop = false;
			this.m_TextStyleGroup.Text = "TextNoteType:";
			this.m_TextStyleComboBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right);
			this.m_TextStyleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_TextStyleComboBox.FormattingEnabled = true;
			this.m_TextStyleComboBox.Location = new System.Drawing.Point(6, 20);
			this.m_TextStyleComboBox.Name = "cb_TextNoteType";
			this.m_TextStyleComboBox.Size = new System.Drawing.Size(288, 21);
			this.m_TextStyleComboBox.TabIndex = 22;
			this.m_EnableCheckBox.AutoSize = true;
			this.m_EnableCheckBox.Font = new System.Drawing.Font("Calibri", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.m_EnableCheckBox.Location = new System.Drawing.Point(17, 170);
			this.m_EnableCheckBox.Name = "SetColorCheckBox";
			this.m_EnableCheckBox.Size = new System.Drawing.Size(163, 17);
			this.m_EnableCheckBox.TabIndex = 19;
			this.m_EnableCheckBox.Text = "Ignore color in reestr";
			this.m_EnableCheckBox.UseVisualStyleBackColor = true;
			base.AcceptButton = (IButtonControl)OkButton();
			base.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.CancelButton = (IButtonControl)CancelButton();
			this.ClientSize = new System.Drawing.Size(332, 234);
			base.Controls.Add(this.m_EnableCheckBox);
			base.Controls.Add(this.m_TextStyleGroup);
			base.Controls.Add(this.m_CancelButton);
			base.Controls.Add(this.m_OkButton);
			base.Controls.Add(this.m_ColorGroup);
			this.Font = new System.Drawing.Font("Calibri", 10F);
			base.Margin = new System.Windows.Forms.Padding(4);
			this.Name = "frmTransformLineSetting";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			base.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "ModelLine Settings";
			this.m_ColorGroup.ResumeLayout(false);
			this.m_ColorGroup.PerformLayout();
			((System.ComponentModel.ISupportInitialize)this.m_ColorPreview).EndInit();
			this.m_TextStyleGroup.ResumeLayout(false);
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		internal virtual GroupBox ColorGroup()
		{
			return m_ColorGroup;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal virtual void ColorGroup(GroupBox value)
		{
			m_ColorGroup = value;
		}

		internal virtual Label ColorLabel()
		{
			return m_ColorLabel;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal virtual void ColorLabel(Label value)
		{
			m_ColorLabel = value;
		}

		internal virtual Button OkButton()
		{
			return m_OkButton;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal virtual void OkButton(Button value)
		{
			EventHandler value2 = this.btn_Ok;
			Button button = m_OkButton;
			if (button != null)
			{
				button.Click -= value2;
			}
			m_OkButton = value;
			button = m_OkButton;
			if (button != null)
			{
				button.Click += value2;
			}
		}

		internal new virtual Button CancelButton()
		{
			return m_CancelButton;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal new virtual void CancelButton(Button value)
		{
			EventHandler value2 = this.btn_CancelButton;
			Button button = m_CancelButton;
			if (button != null)
			{
				button.Click -= value2;
			}
			m_CancelButton = value;
			button = m_CancelButton;
			if (button != null)
			{
				button.Click += value2;
			}
		}

		internal virtual PictureBox ColorPreview()
		{
			return m_ColorPreview;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal virtual void ColorPreview(PictureBox value)
		{
			m_ColorPreview = value;
		}

		internal virtual Button ColorButton()
		{
			return m_ColorButton;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal virtual void ColorButton(Button value)
		{
			EventHandler value2 = this.btn_IconSelect;
			Button button = m_ColorButton;
			if (button != null)
			{
				button.Click -= value2;
			}
			m_ColorButton = value;
			button = m_ColorButton;
			if (button != null)
			{
				button.Click += value2;
			}
		}

		internal virtual GroupBox TextStyleGroup()
		{
			return m_TextStyleGroup;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal virtual void TextStyleGroup(GroupBox value)
		{
			m_TextStyleGroup = value;
		}

		internal virtual ComboBox TextStyleComboBox()
		{
			return m_TextStyleComboBox;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal virtual void TextStyleComboBox(ComboBox value)
		{
			m_TextStyleComboBox = value;
		}

		internal virtual CheckBox EnableCheckBox()
		{
			return m_EnableCheckBox;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal virtual void EnableCheckBox(CheckBox value)
		{
			m_EnableCheckBox = value;
		}
	}
}
