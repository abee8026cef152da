using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using MultiLan;
using updtr;

public sealed class UpdateProgressForm : Form
{
	public UpdateProgressForm()
	{
		this.InitializeComponent();
		this.manualDownloadLink.Parent = this.logoPictureBox;
		base.TopMost = true;
		// Close here runs before the window handle exists, so it disposes the form. Program checks
		// IsDisposed before Application.Run. The error check below still runs afterwards.
		if (RegistryQ.isDownloadCompleted())
		{
			this.InstallDownloadedUpdate();
			base.Close();
		}
		if (RegistryQ.isErrorDownloading())
		{
			RegistryQ.SetPercentage(CallerProbe.GetString(440008688));
			Runner.RunUpdtrExec();
		}
	}

	private void InstallDownloadedUpdate()
	{
		string text = Path.Combine(RegistryQ.ReadDownloadFolderName(), Other.GetMSIName());
		if (!new FileInfo(text).Exists)
		{
			MessageBox.Show(TranslationHost.GetTranslator().Translate(CallerProbe.GetString(440008696)), TranslationHost.GetTranslator().Translate(CallerProbe.GetString(440008681)));
			base.Close();
			return;
		}
		// The registry entries are cleared before the installer starts, so the next launch does
		// not try to install again.
		RegistryQ.DeleteDownloadFolderName();
		RegistryQ.DeletePercentage();
		Other.KillProcess(CallerProbe.GetString(440008646));
		System.Diagnostics.Process.Start(text);
	}

	internal bool ConfirmExitWhileRunning()
	{
		// Returns true at once when no process of that name runs. Otherwise it returns true only
		// if the dialog ends with OK.
		if (System.Diagnostics.Process.GetProcessesByName(CallerProbe.GetString(440008646)).Length != 0)
		{
			ProcessCloserForm processCloserForm = new ProcessCloserForm();
			return processCloserForm.ShowDialog() == DialogResult.OK;
		}
		return true;
	}

	private async void UpdateProgressForm_Shown(object sender, EventArgs e)
	{
		await this.PollProgressAsync();
	}

	/// <summary>
	/// Polls registry progress every 100 ms. A missing percentage means failure, and so does 70
	/// ticks (about 7 s) without new bytes, unless the percentage equals the exempt string.
	/// Reaching 100 installs and closes.
	/// </summary>
	private async Task PollProgressAsync()
	{
		this.SetErrorState(false);
		string percentage = RegistryQ.ReadPercentage();
		string bytesReceived = RegistryQ.ReadBytesRecieved();
		int stalledTicks = 0;
		while (percentage != null && this.progressBar.Value < 100)
		{
			percentage = RegistryQ.ReadPercentage();
			if (percentage == null)
			{
				break;
			}
			// Convert.ToInt32 throws on non-numeric text. ProgressBar.Value throws outside 0 to
			// 100.
			this.progressBar.Value = Convert.ToInt32(percentage);
			await Task.Delay(100);
			if (bytesReceived == RegistryQ.ReadBytesRecieved())
			{
				stalledTicks++;
				if (stalledTicks == 70 && percentage != CallerProbe.GetString(440008458))
				{
					this.SetErrorState(true);
					return;
				}
			}
			else
			{
				// Any change in bytes received restarts the stall count, which is measured from
				// that new value.
				stalledTicks = 0;
				bytesReceived = RegistryQ.ReadBytesRecieved();
			}
		}
		if (percentage == null)
		{
			this.SetErrorState(true);
			return;
		}
		this.InstallDownloadedUpdate();
		base.Close();
	}

	private void SetErrorState(bool status)
	{
		this.retryButton.Visible = status;
		this.statusLabel.Visible = !status;
		this.errorLabel.Visible = status;
	}

	private void ActionButton_Click(object sender, EventArgs e)
	{
	}

	private async void RetryButton_Click(object sender, EventArgs e)
	{
		// Resets progress before restarting the downloader, so polling does not read the failed
		// run's value.
		RegistryQ.SetPercentage(CallerProbe.GetString(440008688));
		Runner.RunUpdtrExec();
		this.SetErrorState(false);
		await this.PollProgressAsync();
	}

	private void ExitButton_Click(object sender, EventArgs e)
	{
		base.Close();
	}

	private void ErrorDetailLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
		MessageBox.Show(this.errorDetails);
	}

	private void ManualDownloadLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
		System.Diagnostics.Process.Start(Other.GetMSIFullWebName());
		Other.KillProcess(CallerProbe.GetString(440008650));
		base.Close();
	}

	private void UpdateProgressForm_Load(object sender, EventArgs e)
	{
		base.Icon = ResourceConfigurator.WinIcon;
		this.actionButton.Text = TranslationHost.GetTranslator().Translate(CallerProbe.GetString(440008634));
		this.statusLabel.Text = TranslationHost.GetTranslator().Translate(CallerProbe.GetString(440008619));
		this.retryButton.Text = TranslationHost.GetTranslator().Translate(CallerProbe.GetString(440008604));
		this.errorLabel.Text = TranslationHost.GetTranslator().Translate(CallerProbe.GetString(440008585));
		this.exitButton.Text = TranslationHost.GetTranslator().Translate(CallerProbe.GetString(440008288));
		this.errorDetailLink.Text = TranslationHost.GetTranslator().Translate(CallerProbe.GetString(440008285));
		this.manualDownloadLink.Text = TranslationHost.GetTranslator().Translate(CallerProbe.GetString(440008245));
		base.Text = TranslationHost.GetTranslator().Translate(CallerProbe.GetString(440008234));
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(UpdateProgressForm));
		this.progressBar = new ProgressBar();
		this.actionButton = new Button();
		this.statusLabel = new Label();
		this.logoPictureBox = new PictureBox();
		this.retryButton = new Button();
		this.errorLabel = new Label();
		this.exitButton = new Button();
		this.errorDetailLink = new LinkLabel();
		this.manualDownloadLink = new LinkLabel();
		((ISupportInitialize)this.logoPictureBox).BeginInit();
		base.SuspendLayout();
		this.progressBar.Location = new Point(152, 333);
		this.progressBar.Name = CallerProbe.GetString(440008198);
		this.progressBar.Size = new Size(293, 23);
		this.progressBar.TabIndex = 35;
		this.actionButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
		this.actionButton.Font = new Font(CallerProbe.GetString(440008205), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
		this.actionButton.Location = new Point(37, 140);
		this.actionButton.Name = CallerProbe.GetString(440008418);
		this.actionButton.Size = new Size(98, 24);
		this.actionButton.TabIndex = 34;
		this.actionButton.Text = CallerProbe.GetString(440008406);
		this.actionButton.UseVisualStyleBackColor = true;
		this.actionButton.Visible = false;
		this.actionButton.Click += new EventHandler(this.ActionButton_Click);
		this.statusLabel.AutoSize = true;
		this.statusLabel.Location = new Point(149, 317);
		this.statusLabel.Name = CallerProbe.GetString(440008413);
		this.statusLabel.Size = new Size(296, 13);
		this.statusLabel.TabIndex = 33;
		this.statusLabel.Text = CallerProbe.GetString(440008384);
		this.logoPictureBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
		this.logoPictureBox.Image = (Image)componentResourceManager.GetObject(CallerProbe.GetString(440008330));
		this.logoPictureBox.Location = new Point(2, 1);
		this.logoPictureBox.Name = CallerProbe.GetString(440008034);
		this.logoPictureBox.Size = new Size(596, 304);
		this.logoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
		this.logoPictureBox.TabIndex = 32;
		this.logoPictureBox.TabStop = false;
		this.retryButton.BackgroundImageLayout = ImageLayout.None;
		this.retryButton.Location = new Point(453, 332);
		this.retryButton.Name = CallerProbe.GetString(440008016);
		this.retryButton.Size = new Size(98, 24);
		this.retryButton.TabIndex = 36;
		this.retryButton.Text = CallerProbe.GetString(440008000);
		this.retryButton.UseVisualStyleBackColor = true;
		this.retryButton.Visible = false;
		this.retryButton.Click += new EventHandler(this.RetryButton_Click);
		this.errorLabel.AutoSize = true;
		this.errorLabel.ForeColor = Color.Red;
		this.errorLabel.Location = new Point(189, 317);
		this.errorLabel.Name = CallerProbe.GetString(440007988);
		this.errorLabel.Size = new Size(213, 13);
		this.errorLabel.TabIndex = 37;
		this.errorLabel.Text = CallerProbe.GetString(440007982);
		this.errorLabel.Visible = false;
		this.exitButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
		this.exitButton.Font = new Font(CallerProbe.GetString(440008205), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
		this.exitButton.Location = new Point(238, 362);
		this.exitButton.Name = CallerProbe.GetString(440008189);
		this.exitButton.Size = new Size(98, 24);
		this.exitButton.TabIndex = 38;
		this.exitButton.Text = CallerProbe.GetString(440008173);
		this.exitButton.UseVisualStyleBackColor = true;
		this.exitButton.Click += new EventHandler(this.ExitButton_Click);
		this.errorDetailLink.AutoSize = true;
		this.errorDetailLink.Font = new Font(CallerProbe.GetString(440008205), 24f, FontStyle.Regular, GraphicsUnit.Point, 204);
		this.errorDetailLink.LinkColor = Color.Red;
		this.errorDetailLink.Location = new Point(179, 140);
		this.errorDetailLink.Name = CallerProbe.GetString(440008144);
		this.errorDetailLink.Size = new Size(223, 37);
		this.errorDetailLink.TabIndex = 40;
		this.errorDetailLink.TabStop = true;
		this.errorDetailLink.Text = CallerProbe.GetString(440008139);
		this.errorDetailLink.Visible = false;
		this.errorDetailLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.ErrorDetailLink_LinkClicked);
		this.manualDownloadLink.AutoSize = true;
		this.manualDownloadLink.BackColor = Color.Transparent;
		this.manualDownloadLink.Location = new Point(5, 8);
		this.manualDownloadLink.Name = CallerProbe.GetString(440008102);
		this.manualDownloadLink.Size = new Size(152, 13);
		this.manualDownloadLink.TabIndex = 41;
		this.manualDownloadLink.TabStop = true;
		this.manualDownloadLink.Text = CallerProbe.GetString(440008094);
		this.manualDownloadLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.ManualDownloadLink_LinkClicked);
		base.AutoScaleDimensions = new SizeF(6f, 13f);
		base.AutoScaleMode = AutoScaleMode.Font;
		base.ClientSize = new Size(600, 396);
		base.Controls.Add(this.manualDownloadLink);
		base.Controls.Add(this.errorDetailLink);
		base.Controls.Add(this.exitButton);
		base.Controls.Add(this.errorLabel);
		base.Controls.Add(this.retryButton);
		base.Controls.Add(this.progressBar);
		base.Controls.Add(this.actionButton);
		base.Controls.Add(this.statusLabel);
		base.Controls.Add(this.logoPictureBox);
		base.FormBorderStyle = FormBorderStyle.FixedSingle;
		base.Icon = (Icon)componentResourceManager.GetObject(CallerProbe.GetString(440007801));
		base.MaximizeBox = false;
		base.MinimizeBox = false;
		base.Name = CallerProbe.GetString(440007784);
		this.Text = CallerProbe.GetString(440007770);
		base.TopMost = true;
		base.Load += new EventHandler(this.UpdateProgressForm_Load);
		base.Shown += new EventHandler(this.UpdateProgressForm_Shown);
		((ISupportInitialize)this.logoPictureBox).EndInit();
		base.ResumeLayout(false);
		base.PerformLayout();
	}

	private IContainer components;

	public ProgressBar progressBar;

	internal Button actionButton;

	internal Label statusLabel;

	internal PictureBox logoPictureBox;

	private Button retryButton;

	private Label errorLabel;

	internal Button exitButton;

	public LinkLabel errorDetailLink;

	private LinkLabel manualDownloadLink;

	public string errorDetails = string.Empty;
}
