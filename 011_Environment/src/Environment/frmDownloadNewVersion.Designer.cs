using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Environment
{


	[global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated]
	public partial class frmDownloadNewVersion : global::System.Windows.Forms.Form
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

		private GroupBox _GroupBox1;
		private Label _Label1;
		private Button _btnClose;
		private Button wDownloadButton;
		private GroupBox _GroupBox2;
		private Panel _paternel;
		private Label _Label3;

		// NOTE: The following procedure is required by the Windows Form Designer
		// It can be modified using the Windows Form Designer.  
		// Do not modify it using the code editor.
		[DebuggerStepThrough()]
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(frmDownloadNewVersion));
			SetGroupStatus(new System.Windows.Forms.GroupBox());
			SetLabelDownloading(new System.Windows.Forms.Label());
			SetLabelVersion(new System.Windows.Forms.Label());
			SetButtonCancel(new System.Windows.Forms.Button());
			SetButtonOk(new System.Windows.Forms.Button());
			SetGroupNews(new System.Windows.Forms.GroupBox());
			SetPanelNews(new System.Windows.Forms.Panel());
			GetGroupStatus().SuspendLayout();
			GetGroupNews().SuspendLayout();
			this.SuspendLayout();
			//
			//GroupBox1
			//
			GetGroupStatus().Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			GetGroupStatus().Controls.Add(GetLabelDownloading());
			GetGroupStatus().Controls.Add(GetLabelVersion());
			GetGroupStatus().Location = new System.Drawing.Point(12, 7);
			GetGroupStatus().Name = "GroupBox1";
			GetGroupStatus().Size = new System.Drawing.Size(496, 69);
			GetGroupStatus().TabIndex = 0;
			GetGroupStatus().TabStop = false;
			//
			//Label3
			//
			GetLabelDownloading().Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			GetLabelDownloading().Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			GetLabelDownloading().Location = new System.Drawing.Point(9, 43);
			GetLabelDownloading().Name = "Label3";
			GetLabelDownloading().Size = new System.Drawing.Size(480, 23);
			GetLabelDownloading().TabIndex = 1;
			GetLabelDownloading().Text = "To update the version, close the Revit and click UPDATE";
			GetLabelDownloading().TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			GetLabelDownloading().Visible = false;
			//
			//Label1
			//
			GetLabelVersion().Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			GetLabelVersion().Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			GetLabelVersion().Location = new System.Drawing.Point(9, 14);
			GetLabelVersion().Name = "Label1";
			GetLabelVersion().Size = new System.Drawing.Size(480, 35);
			GetLabelVersion().TabIndex = 0;
			GetLabelVersion().Text = "22 07.2021 solvaNia";
			GetLabelVersion().TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			//btnClose
			//
			GetButtonCancel().Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			GetButtonCancel().DialogResult = System.Windows.Forms.DialogResult.Cancel;
			GetButtonCancel().Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
			GetButtonCancel().Location = new System.Drawing.Point(12, 122);
			GetButtonCancel().Name = "btnClose";
			GetButtonCancel().Size = new System.Drawing.Size(120, 24);
			GetButtonCancel().TabIndex = 4;
			GetButtonCancel().Text = "NOT UPDATE";
			GetButtonCancel().UseVisualStyleBackColor = true;
			//
			//DownloadBtn
			//
			GetButtonOk().Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			GetButtonOk().Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
			GetButtonOk().Location = new System.Drawing.Point(387, 121);
			GetButtonOk().Name = "DownloadBtn";
			GetButtonOk().Size = new System.Drawing.Size(120, 24);
			GetButtonOk().TabIndex = 5;
			GetButtonOk().Text = "UPDATE";
			GetButtonOk().UseVisualStyleBackColor = true;
			//
			//GroupBox2
			//
			GetGroupNews().Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			GetGroupNews().Controls.Add(GetPanelNews());
			GetGroupNews().Location = new System.Drawing.Point(12, 82);
			GetGroupNews().Name = "GroupBox2";
			GetGroupNews().Size = new System.Drawing.Size(495, 28);
			GetGroupNews().TabIndex = 6;
			GetGroupNews().TabStop = false;
			GetGroupNews().Text = "Description";
			//
			//paternel
			//
			GetPanelNews().Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			GetPanelNews().AutoScroll = true;
			GetPanelNews().Location = new System.Drawing.Point(6, 19);
			GetPanelNews().Name = "paternel";
			GetPanelNews().Size = new System.Drawing.Size(483, 0);
			GetPanelNews().TabIndex = 0;
			//
			//frmDownloadNewVersion
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(520, 158);
			this.Controls.Add(GetGroupNews());
			this.Controls.Add(GetButtonCancel());
			this.Controls.Add(GetButtonOk());
			this.Controls.Add(GetGroupStatus());
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmDownloadNewVersion";
			this.Text = "New version";
			GetGroupStatus().ResumeLayout(false);
			GetGroupNews().ResumeLayout(false);
			this.ResumeLayout(false);
		}

		internal virtual GroupBox GetGroupStatus()
		{
			return _GroupBox1;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal virtual void SetGroupStatus(GroupBox value)
		{
			_GroupBox1 = value;
		}

		internal virtual Label GetLabelVersion()
		{
			return _Label1;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal virtual void SetLabelVersion(Label value)
		{
			_Label1 = value;
		}

		internal virtual Button GetButtonCancel()
		{
			return _btnClose;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal virtual void SetButtonCancel(Button value)
		{
			// Удаляем возможный вызов события, затем присоединяем его, после добавляем обработчик, который будет отслеживать назначение события   
			// если значение не Nothing, то добавляем обработчик события Click   
			EventHandler obj = UpdaterLocation;
			var wVersionsDonwloader = _btnClose;
			if (wVersionsDonwloader != null)
			{
				wVersionsDonwloader.Click -= obj;
			}

			_btnClose = value;
			wVersionsDonwloader = _btnClose;

			if (wVersionsDonwloader != null)
			{
				wVersionsDonwloader.Click += obj;
			}
		}

		internal virtual Button GetButtonOk()
		{
			return wDownloadButton;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal virtual void SetButtonOk(Button value)
		{
			EventHandler obj = BtnCloseClick;
			var wDownloadButton1 = wDownloadButton;
			if (wDownloadButton1 != null)
			{
				wDownloadButton1.Click -= obj;
			}

			wDownloadButton = value;
			wDownloadButton1 = wDownloadButton;

			if (wDownloadButton1 != null)
			{
				wDownloadButton1.Click += obj;
			}
		}

		internal virtual GroupBox GetGroupNews()
		{
			return _GroupBox2;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal virtual void SetGroupNews(GroupBox value)
		{
			_GroupBox2 = value;
		}

		internal virtual Panel GetPanelNews()
		{
			return _paternel;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal virtual void SetPanelNews(Panel value)
		{
			_paternel = value;
		}

		internal virtual Label GetLabelDownloading()
		{
			return _Label3;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal virtual void SetLabelDownloading(Label value)
		{
			_Label3 = value;
		}

	}
}
