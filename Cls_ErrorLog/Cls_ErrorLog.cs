using System;
using System.Collections.Generic;
using System.IO;

namespace Cls_ErrorLog
{
	// The maker's error log: the messages and errors of one run of a module, appended to the product's log file
	// (in the temp folder, or the path given) when it closes.
	public class Cls_ErrorLog
	{
		private readonly bool enabled;
		private readonly List<string> lines = new List<string>();
		private readonly string logPath;

		public Cls_ErrorLog(bool enabled, string source, string productName, string productVersion, bool showErrors, string logPath)
		{
			this.enabled = enabled;
			this.logPath = string.IsNullOrEmpty(logPath) ? Path.Combine(Path.GetTempPath(), productName + ".log") : logPath;
			lines.Add(DateTime.Now.ToString("s") + " " + productName + " " + productVersion + " " + source);
		}

		public void AddError(Exception ex, string where)
		{
			lines.Add("ERROR " + where + ": " + ex);
		}

		public void AddMessage(string message, string where)
		{
			lines.Add(where + ": " + message);
		}

		public void Close()
		{
			if (enabled)
				File.AppendAllLines(logPath, lines);
			lines.Clear();
		}
	}
}
