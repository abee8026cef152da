/*
 * Shows a fixed-size modal prompt with a message, a check box inside a group box, and OK and
 * Cancel buttons. The constructor builds the controls through InitializeComponent, then replaces
 * the designer captions with translated text and formats the caller's string into the info label.
 * OK and Cancel carry DialogResult values and are the form's accept and cancel buttons, so Enter
 * or Escape ends ShowDialog with that result. The caller then reads the check box through
 * GetShowAgainCheckBox.
 */
using Microsoft.VisualBasic.CompilerServices;
using MultiLan;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

[DesignerGenerated]
internal sealed class MessageDialog : Form
{
	private IContainer components;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Button cancelButton;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Button okButton;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Label infoLabel;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private GroupBox optionsGroup;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private CheckBox showAgainCheckBox;

	public MessageDialog(string s)
	{
		checked
		{
			// Hooked before InitializeComponent so the handler is in place when the form first
			// loads.
			base.Load += new EventHandler(this.msdOption3_Load);
			this.InitializeComponent();
			// Runs after InitializeComponent, so this icon replaces the one loaded from the form's
			// resources.
			base.Icon = ResourceConfigurator.WinIcon;
			base.Text = TranslatorProvider.GetTranslator().Translate(StringResolver.GetString(1772140875));
			this.GetInfoLabel().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.GetString(1772140194));
			this.GetShowAgainCheckBox().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.GetString(1772140182));
			this.GetCancelButton().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.GetString(1772140163));
			this.GetOkButton().Text = TranslatorProvider.GetTranslator().Translate(StringResolver.GetString(1772140279));
			// Overwrites the plain translation set above. string.Format puts s at each format item
			// of the translated text and throws FormatException if its braces are malformed.
			this.GetInfoLabel().Text = string.Format(TranslatorProvider.GetTranslator().Translate(StringResolver.GetString(1772140194)), s);
		}
	}

	[DebuggerNonUserCode]
	protected override void Dispose(bool disposing)
	{
		try
		{
			// components is disposed only on an explicit Dispose, not from a finalizer. The base
			// call in finally runs even if that throws.
			bool flag = disposing && this.components != null;
			if (flag)
			{
				this.components.Dispose();
			}
		}
		finally
		{
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Lays out a 435 by 150 client area with Cancel at x 6 and OK at x 329 on the row at y 116,
	/// both 98 wide. That puts OK's right edge at 427, matching the group box's right edge (6 +
	/// 421). StartPosition is Manual, so the form opens at its Location property.
	/// </summary>
	[DebuggerStepThrough]
	private void InitializeComponent()
	{
		checked
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MessageDialog));
			this.SetCancelButton(new Button());
			this.SetOkButton(new Button());
			this.SetInfoLabel(new Label());
			this.SetShowAgainCheckBox(new CheckBox());
			this.SetOptionsGroup(new GroupBox());
			this.GetOptionsGroup().SuspendLayout();
			base.SuspendLayout();
			this.GetCancelButton().DialogResult = DialogResult.Cancel;
			this.GetCancelButton().Font = new Font(StringResolver.GetString(1772140263), 10f);
			this.GetCancelButton().Location = new Point(6, 116);
			this.GetCancelButton().Name = StringResolver.GetString(1772140226);
			this.GetCancelButton().Size = new Size(98, 24);
			this.GetCancelButton().TabIndex = 16;
			this.GetCancelButton().Text = StringResolver.GetString(1772140082);
			this.GetCancelButton().UseVisualStyleBackColor = true;
			this.GetOkButton().DialogResult = DialogResult.OK;
			this.GetOkButton().Font = new Font(StringResolver.GetString(1772140263), 10f);
			this.GetOkButton().Location = new Point(329, 116);
			this.GetOkButton().Name = StringResolver.GetString(1772140095);
			this.GetOkButton().Size = new Size(98, 24);
			this.GetOkButton().TabIndex = 15;
			this.GetOkButton().Text = StringResolver.GetString(1772140075);
			this.GetOkButton().UseVisualStyleBackColor = true;
			this.GetInfoLabel().Font = new Font(StringResolver.GetString(1772140263), 8.25f);
			this.GetInfoLabel().Location = new Point(12, 23);
			this.GetInfoLabel().Name = StringResolver.GetString(1772140052);
			this.GetInfoLabel().Size = new Size(400, 39);
			this.GetInfoLabel().TabIndex = 17;
			this.GetInfoLabel().Text = StringResolver.GetString(1772140061);
			this.GetShowAgainCheckBox().AutoSize = true;
			this.GetShowAgainCheckBox().Font = new Font(StringResolver.GetString(1772140263), 8.25f);
			this.GetShowAgainCheckBox().Location = new Point(6, 61);
			this.GetShowAgainCheckBox().Name = StringResolver.GetString(1772140106);
			this.GetShowAgainCheckBox().Size = new Size(90, 17);
			this.GetShowAgainCheckBox().TabIndex = 19;
			this.GetShowAgainCheckBox().Text = StringResolver.GetString(1772140467);
			this.GetShowAgainCheckBox().UseVisualStyleBackColor = true;
			this.GetOptionsGroup().Controls.Add(this.GetShowAgainCheckBox());
			this.GetOptionsGroup().Location = new Point(6, 4);
			this.GetOptionsGroup().Name = StringResolver.GetString(1772140458);
			this.GetOptionsGroup().Size = new Size(421, 101);
			this.GetOptionsGroup().TabIndex = 20;
			this.GetOptionsGroup().TabStop = false;
			base.AcceptButton = this.GetOkButton();
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.GetCancelButton();
			base.ClientSize = new Size(435, 150);
			base.Controls.Add(this.GetInfoLabel());
			base.Controls.Add(this.GetCancelButton());
			base.Controls.Add(this.GetOkButton());
			base.Controls.Add(this.GetOptionsGroup());
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.Icon = (Icon)resources.GetObject(StringResolver.GetString(1772140442));
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = StringResolver.GetString(1772140427);
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.Manual;
			this.Text = StringResolver.GetString(1772140539);
			this.GetOptionsGroup().ResumeLayout(false);
			this.GetOptionsGroup().PerformLayout();
			base.ResumeLayout(false);
		}
	}

	internal Button GetCancelButton()
	{
		return this.cancelButton;
	}

	/// <summary>
	/// Synchronized locks on the form instance, so concurrent setters cannot interleave.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void SetCancelButton(Button value)
	{
		this.cancelButton = value;
	}

	internal Button GetOkButton()
	{
		return this.okButton;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void SetOkButton(Button value)
	{
		// A new delegate for the same method compares equal to the one added earlier. So -=
		// detaches it from the old button before it is attached to the new one, keeping exactly
		// one subscription.
		EventHandler value2 = new EventHandler(this.OkButton_Click);
		Button button = this.okButton;
		bool flag = button != null;
		if (flag)
		{
			button.Click -= value2;
		}
		this.okButton = value;
		button = this.okButton;
		bool flag2 = button != null;
		if (flag2)
		{
			button.Click += value2;
		}
	}

	internal Label GetInfoLabel()
	{
		return this.infoLabel;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void SetInfoLabel(Label value)
	{
		// Same detach-then-attach pattern as SetOkButton, keeping Label1_Click wired only to the
		// current label.
		EventHandler value2 = new EventHandler(this.Label1_Click);
		Label label = this.infoLabel;
		bool flag = label != null;
		if (flag)
		{
			label.Click -= value2;
		}
		this.infoLabel = value;
		label = this.infoLabel;
		bool flag2 = label != null;
		if (flag2)
		{
			label.Click += value2;
		}
	}

	internal GroupBox GetOptionsGroup()
	{
		return this.optionsGroup;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void SetOptionsGroup(GroupBox value)
	{
		this.optionsGroup = value;
	}

	/// <summary>
	/// Public so the caller can read Checked after the dialog closes.
	/// </summary>
	public CheckBox GetShowAgainCheckBox()
	{
		return this.showAgainCheckBox;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void SetShowAgainCheckBox(CheckBox value)
	{
		this.showAgainCheckBox = value;
	}

	private void Button2_Click(object sender, EventArgs e)
	{
		base.DialogResult = DialogResult.OK;
		this.Close();
	}

	private void Button1_Click(object sender, EventArgs e)
	{
		base.DialogResult = DialogResult.Cancel;
		this.Close();
	}

	private void Label1_Click(object sender, EventArgs e)
	{
	}

	private void msdOption3_Load(object sender, EventArgs e)
	{
	}

	private void OkButton_Click(object sender, EventArgs e)
	{
	}
}
