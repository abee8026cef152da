using System;
using System.IO;

namespace Cls_ErrorLog
{
	/// <summary>
	/// The maker's run log: while it is active and open, each message or error is appended as one line (time, product
	/// and version, where it came from, what happened) to the log file: the path given, else the product's file in the
	/// temp folder. Close ends it; later lines are dropped.
	/// </summary>
	public class Cls_ErrorLog
	{
		private readonly bool active;

		private readonly string productName;

		private readonly string productVersion;

		private bool closed;

		public Cls_ErrorLog(bool isActive, string source, string productName, string productVersion, bool showErrors, string logPath)
		{
			active = isActive;
			this.productName = productName;
			this.productVersion = productVersion;
			ShowErrors = showErrors;
			Source = source;
			LogPath = string.IsNullOrEmpty(logPath) ? Path.Combine(Path.GetTempPath(), productName + ".log") : logPath;
		}

		public string LogPath { get; }

		public bool ShowErrors { get; }

		public string Source { get; }

		public void AddError(Exception ex, string where)
		{
			Write(where, ex.GetType().Name + ": " + ex.Message);
		}

		public void AddMessage(string message, string where)
		{
			Write(where, message);
		}

		public void Close()
		{
			closed = true;
		}

		private void Write(string where, string text)
		{
			if (!active || closed)
			{
				return;
			}
			File.AppendAllText(LogPath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {productName} {productVersion} {where}: {text}{System.Environment.NewLine}");
		}
	}
}
