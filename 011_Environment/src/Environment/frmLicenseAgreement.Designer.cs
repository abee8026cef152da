using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Environment
{


	[global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated]
	public partial class frmLicenseAgreement : global::System.Windows.Forms.Form
	{
		//Form overrides dispose to clean up the component list.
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

		// Required by the Windows Form Designer
		private IContainer components;

		private RichTextBox _RtbTxtLicenseAgreement;
		private Button _btnLicenseAgreement;

		// NOTE: The following procedure is required by the Windows Form Designer
		// It can be modified using the Windows Form Designer.  
		// Do not modify it using the code editor.
		[DebuggerStepThrough()]
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(frmLicenseAgreement));
			SetLicenseText(new System.Windows.Forms.RichTextBox());
			SetButtonClose(new System.Windows.Forms.Button());
			this.SuspendLayout();
			//
			//RtbTxtLicenseAgreement
			//
			GetLicenseText().Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			GetLicenseText().Location = new System.Drawing.Point(12, 12);
			GetLicenseText().Name = "RtbTxtLicenseAgreement";
			GetLicenseText().Size = new System.Drawing.Size(586, 406);
			GetLicenseText().TabIndex = 0;
			GetLicenseText().Text = "";
			//
			//btnLicenseAgreement
			//
			GetButtonClose().Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			GetButtonClose().Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
			GetButtonClose().Location = new System.Drawing.Point(500, 424);
			GetButtonClose().Name = "btnLicenseAgreement";
			GetButtonClose().Size = new System.Drawing.Size(98, 24);
			GetButtonClose().TabIndex = 25;
			GetButtonClose().Text = "OK";
			GetButtonClose().UseVisualStyleBackColor = true;
			//
			//frmLicenseAgreement
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(610, 450);
			this.Controls.Add(GetButtonClose());
			this.Controls.Add(GetLicenseText());
			this.Name = "frmLicenseAgreement";
			this.Text = "License Agreement (бета версия Dralaria)";
			this.ResumeLayout(false);
		}

		internal virtual RichTextBox GetLicenseText()
		{
			return _RtbTxtLicenseAgreement;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal virtual void SetLicenseText(RichTextBox value)
		{
			_RtbTxtLicenseAgreement = value;
		}

		internal virtual Button GetButtonClose()
		{
			return _btnLicenseAgreement;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal virtual void SetButtonClose(Button value)
		{
			// Удаляем возможный вызов события, затем присоединяем его, после добавляем обработчик, который будет отслеживать назначение события   
			// если значение не Nothing, то добавляем обработчик события Click   
			EventHandler obj = btnLicenseAgreement_Click;
			var wLicenseAgreement = _btnLicenseAgreement;
			if (wLicenseAgreement != null)
			{
				wLicenseAgreement.Click -= obj;
			}

			_btnLicenseAgreement = value;
			wLicenseAgreement = _btnLicenseAgreement;

			if (wLicenseAgreement != null)
			{
				wLicenseAgreement.Click += obj;
			}
		}
	}
}
