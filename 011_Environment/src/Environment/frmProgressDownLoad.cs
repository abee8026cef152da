/*
 * Shows a small borderless, always-on-top window with a marquee progress bar while a setup file is
 * downloaded to the temp folder and started. When the form appears, the Shown handler picks one of
 * two paths. With no patch file name, it looks up a version, downloads the matching installer and
 * runs it. With a patch file name, it downloads that patch, writes a batch file next to it and
 * starts the patch minimized. Either way the form ends with DialogResult.OK and closes itself.
 */
using Environment;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Environment
{
	[DesignerGenerated]
	public class frmProgressDownLoad : Form
	{
		private IContainer components;

		[AccessedThroughProperty("ProgressBar1")]
		private ProgressBar _ProgressBar1;

		[AccessedThroughProperty("Label1")]
		private Label _Label1;

		/// <summary>
		/// Empty selects the DownloadAndRun path in Shown. Otherwise it is the remote file suffix
		/// and the temp file name for BatchInstall.
		/// </summary>
		private string PatchFileName;

		[DllImport("user32.dll", EntryPoint = "ShowWindow")]
		private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		public frmProgressDownLoad(string sPatchFileName1 = "")
		{
			Shown += frmProgressDownLoad_Shown;
			Load += frmProgressDownLoad_Load;
			PatchFileName = string.Empty;
			InitializeComponent();
			PatchFileName = sPatchFileName1;
		}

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
			SetProgressIndicator(new System.Windows.Forms.ProgressBar());
			SetStatusLabel(new System.Windows.Forms.Label());
			SuspendLayout();
			GetProgressIndicator().Location = new System.Drawing.Point(49, 48);
			GetProgressIndicator().Name = StringDecoder.jb(1483103063);
			GetProgressIndicator().Size = new System.Drawing.Size(238, 23);
			GetProgressIndicator().Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			GetProgressIndicator().TabIndex = 0;
			GetStatusLabel().AutoSize = true;
			GetStatusLabel().Location = new System.Drawing.Point(49, 29);
			GetStatusLabel().Name = StringDecoder.jb(1483103098);
			GetStatusLabel().Size = new System.Drawing.Size(107, 13);
			GetStatusLabel().TabIndex = 1;
			GetStatusLabel().Text = StringDecoder.jb(1483103077);
			AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(328, 104);
			Controls.Add(GetStatusLabel());
			Controls.Add(GetProgressIndicator());
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			base.Name = StringDecoder.jb(1483102976);
			ShowInTaskbar = false;
			Text = StringDecoder.jb(1483102976);
			TopMost = true;
			ResumeLayout(performLayout: false);
			PerformLayout();
		}

		internal virtual ProgressBar GetProgressIndicator()
		{
			return _ProgressBar1;
		}

		/// <summary>
		/// Synchronized locks on the form instance while the control field is replaced.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		internal virtual void SetProgressIndicator(ProgressBar value)
		{
			_ProgressBar1 = value;
		}

		internal virtual Label GetStatusLabel()
		{
			return _Label1;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		internal virtual void SetStatusLabel(Label value)
		{
			_Label1 = value;
		}

		/// <summary>
		/// Tries a versioned installer URL first and falls back to the unversioned one when the
		/// check fails. Both branches append the same suffix, so only the version segment differs.
		/// Exceptions are rethrown to the Shown handler, which then opens the URL instead.
		/// </summary>
		private void DownloadAndRun()
		{
			Uri uri;
			string localPath;
			GetProgressIndicator().Visible = true;
			string version = UpdateChecker2.ScrapeVersionFromPage(StringDecoder.jb(1483169104));
			if (SharedState.IsUrlOk(SharedState.updateUrl + version + StringDecoder.jb(1483169593)))
			{
				uri = new Uri(SharedState.updateUrl + version + StringDecoder.jb(1483169593));
				localPath = Path.GetTempPath() + StringDecoder.jb(1483169554) + version + StringDecoder.jb(1483169593);
			}
			else
			{
				uri = new Uri(SharedState.updateUrl + StringDecoder.jb(1483169593));
				localPath = Path.GetTempPath() + StringDecoder.jb(1483103223);
			}
			try
			{
				Task download = DownloadFile.DownloadFileAsync(uri, localPath);
				// Wait blocks the UI thread until the task ends, and a faulted download reaches
				// the catch below as an AggregateException.
				download.Wait();
				while (!download.IsCompleted)
				{
					GetProgressIndicator().Refresh();
					Application.DoEvents();
					Thread.Sleep(50);
				}
				Process process = Process.Start(localPath);
				// WaitForExit runs on a pool thread, so the form does not wait for the installer
				// to finish.
				Task.Run(() => process.WaitForExit());
			}
			catch (Exception)
			{
				throw;
			}
			GetProgressIndicator().Visible = false;
		}

		/// <summary>
		/// Downloads on a worker task while pumping messages every 50 ms to keep the marquee
		/// moving. Errors are swallowed, so Shown still closes the form.
		/// </summary>
		private async void BatchInstall()
		{
			GetProgressIndicator().Visible = true;
			WebClient client = new WebClient();
			Uri uri = new Uri(StringDecoder.jb(1483103122) + PatchFileName);
			string localPath = Path.GetTempPath() + PatchFileName;
			try
			{
				Task download = new Task(() => client.DownloadFile(uri, localPath));
				download.Start();
				while (!download.IsCompleted)
				{
					GetProgressIndicator().Refresh();
					Application.DoEvents();
					Thread.Sleep(50);
				}
				// The quotes keep a temp path that contains spaces as one token in the batch line.
				CreateBatFile(Path.GetTempPath(), StringDecoder.jb(1483103140), "\"" + localPath + "\"" + StringDecoder.jb(1483205902));
				Process.Start(new ProcessStartInfo(localPath)
				{
					WindowStyle = ProcessWindowStyle.Minimized,
					UseShellExecute = true,
					Arguments = StringDecoder.jb(1483205902)
				});
			}
			catch (Exception)
			{
			}
			GetProgressIndicator().Visible = false;
		}

		/// <summary>
		/// For a temp path that ends in a separator, such as C:\T\, Directory.FullName gives C:\T,
		/// and a fixed string joins it to FileName. The file is created or truncated, then holds
		/// one line: the command plus a fixed suffix.
		/// </summary>
		public string CreateBatFile(string PathToMSI, string FileName, string Comand)
		{
			string result = new FileInfo(PathToMSI).Directory.FullName + StringDecoder.jb(1483168893) + FileName;
			File.Create(result).Dispose();
			StreamWriter streamWriter = new StreamWriter(result);
			streamWriter.WriteLine(Comand + StringDecoder.jb(1483194483));
			streamWriter.Close();
			return result;
		}

		/// <summary>
		/// Runs once the form is visible, so the label and progress bar are painted before the
		/// blocking download starts.
		/// </summary>
		private void frmProgressDownLoad_Shown(object sender, EventArgs e)
		{
			if (Operators.CompareString(PatchFileName, string.Empty, false) == 0)
			{
				try
				{
					DownloadAndRun();
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					object Start;
					string version = UpdateChecker2.ScrapeVersionFromPage(StringDecoder.jb(1483169104));
					if (SharedState.IsUrlOk(SharedState.updateUrl + version + StringDecoder.jb(1483169593)))
					{
						Start = new ProcessStartInfo(SharedState.updateUrl + version + StringDecoder.jb(1483169593));
					}
					else
					{
						Start = new ProcessStartInfo(SharedState.updateUrl + StringDecoder.jb(1483169593));
					}
					// Sets a boolean property on the start info by name, then calls a static
					// Process member by name, passing the start info.
					NewLateBinding.LateSet(Start, null, StringDecoder.jb(1483169136), new object[1] { true }, null, null);
					Type typeFromHandle = typeof(Process);
					string name = StringDecoder.jb(1483169126);
					object[] obj = new object[1] { Start };
					object[] Arguments = obj;
					bool[] obj2 = new bool[1] { true };
					bool[] Copy = obj2;
					NewLateBinding.LateCall(null, typeFromHandle, name, obj, null, null, obj2, true);
					// Copy[0] stays true when the late-bound argument could be written back, and
					// Start then takes the returned value.
					if (Copy[0])
					{
						Start = RuntimeHelpers.GetObjectValue(Arguments[0]);
					}
					DialogResult = DialogResult.OK;
					Close();
					ProjectData.ClearProjectError();
				}
			}
			else
			{
				try
				{
					BatchInstall();
				}
				catch (Exception ex2)
				{
					ProjectData.SetProjectError(ex2);
					ProjectData.ClearProjectError();
				}
			}
			// Reached on every path, so a caller sees OK whatever the outcome.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void frmProgressDownLoad_Load(object sender, EventArgs e)
		{
		    // The label text is translated at Load, before Shown starts any download.
		    GetStatusLabel().Text = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483103018));
		}
	}
}
