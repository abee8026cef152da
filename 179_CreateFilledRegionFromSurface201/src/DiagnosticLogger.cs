/*
 * Appends a timestamped error record to a log file under the common application data folder, along
 * with a block of machine details, and can then show the same message in a Revit task dialog.
 * WriteLogEntry calls GetSystemInfo while the file is open. All literal text in both methods comes
 * from ResourceStrings.ResolveString by integer id, including the file name suffix, the WMI query
 * strings, the labels and the property names.
 */
using Autodesk.Revit.UI;
using System;
using System.IO;
using System.Management;
using System.Text;
using Autodesk.Revit.DB;

internal sealed class DiagnosticLogger
{
	public DiagnosticLogger()
	{
	}

	/// <summary>
	/// With showDialog false, only the file is written. Otherwise the same combined text goes to
	/// the file and to the dialog, and the dialog also names the log path.
	/// </summary>
	public static void WriteLogEntry(string title, string message, string details, bool showDialog)
	{
		// The separator between message and details is the same string that GetSystemInfo appends
		// after each property value.
		string text = message + ResourceStrings.ResolveString(81187035) + details;
		string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + ResourceStrings.ResolveString(81186879);
		// append: true keeps earlier entries and creates the file when it is absent. The finally
		// block disposes the writer, so the file is flushed and closed even if GetSystemInfo
		// throws, and before any dialog opens.
		StreamWriter streamWriter = new StreamWriter(path, append: true, Encoding.Default);
		try
		{
			// Each record opens with the local time and the title and closes with another
			// timestamp line, which marks where one record ends when several are appended to the
			// file.
			streamWriter.WriteLine(DateTime.Now.ToString() + ResourceStrings.ResolveString(81186842) + title);
			streamWriter.WriteLine(ResourceStrings.ResolveString(81186838) + GetSystemInfo());
			streamWriter.WriteLine(ResourceStrings.ResolveString(81186942));
			streamWriter.WriteLine(text);
			streamWriter.WriteLine(ResourceStrings.ResolveString(81186905));
			streamWriter.WriteLine(ResourceStrings.ResolveString(81186905));
			streamWriter.WriteLine(ResourceStrings.ResolveString(81187245) + DateTime.Now.ToString() + ResourceStrings.ResolveString(81187208));
		}
		finally
		{
			((IDisposable)streamWriter).Dispose();
		}
		// The dialog appears only after the file is closed, and its text includes the log path so
		// the user can find the full record.
		if (showDialog)
		{
			TaskDialog.Show(title, text + ResourceStrings.ResolveString(81187217) + path + ResourceStrings.ResolveString(81187119));
		}
	}

	/// <summary>
	/// Runs three WMI searches that share one scope string and concatenates selected properties of
	/// every returned object. A query that finds nothing adds no lines, except the heading written
	/// before the third loop, which is added even when that query returns no objects.
	/// </summary>
	public static string GetSystemInfo()
	{
		string text = string.Empty;
		ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(ResourceStrings.ResolveString(81187084), ResourceStrings.ResolveString(81187101));
		foreach (ManagementObject item in managementObjectSearcher.Get())
		{
			text += ResourceStrings.ResolveString(81187147);
			text += ResourceStrings.ResolveString(81188518);
			text += ResourceStrings.ResolveString(81187147);
			// Each pair is a value tuple, so ToString renders it as "(label, value)" in
			// parentheses with a comma. A null property prints as an empty slot.
			text = text + (ResourceStrings.ResolveString(81188504), item[ResourceStrings.ResolveString(81188591)]).ToString() + ResourceStrings.ResolveString(81187035);
			text = text + (ResourceStrings.ResolveString(81188605), item[ResourceStrings.ResolveString(81188556)]).ToString() + ResourceStrings.ResolveString(81187035);
			text = text + (ResourceStrings.ResolveString(81188574), item[ResourceStrings.ResolveString(81188388)]).ToString() + ResourceStrings.ResolveString(81187035);
			text = text + (ResourceStrings.ResolveString(81188365), item[ResourceStrings.ResolveString(81188458)]).ToString() + ResourceStrings.ResolveString(81187035);
			text = text + (ResourceStrings.ResolveString(81188466), item[ResourceStrings.ResolveString(81188430)]).ToString() + ResourceStrings.ResolveString(81187035);
			text = text + (ResourceStrings.ResolveString(81188421), item[ResourceStrings.ResolveString(81188439)]).ToString() + ResourceStrings.ResolveString(81187035);
			text = text + (ResourceStrings.ResolveString(81188768), item[ResourceStrings.ResolveString(81188746)]).ToString() + ResourceStrings.ResolveString(81187035);
			text = text + (ResourceStrings.ResolveString(81188767), item[ResourceStrings.ResolveString(81188835)]).ToString() + ResourceStrings.ResolveString(81187035);
			text = text + (ResourceStrings.ResolveString(81188854), item[ResourceStrings.ResolveString(81188817)]).ToString() + ResourceStrings.ResolveString(81187035);
			text = text + (ResourceStrings.ResolveString(81188659), item[ResourceStrings.ResolveString(81188627)]).ToString() + ResourceStrings.ResolveString(81187035);
			text = text + (ResourceStrings.ResolveString(81188733), item[ResourceStrings.ResolveString(81188687)]).ToString() + ResourceStrings.ResolveString(81187035);
			text = text + (ResourceStrings.ResolveString(81188696), item[ResourceStrings.ResolveString(81188012)]).ToString() + ResourceStrings.ResolveString(81187035);
			text = text + (ResourceStrings.ResolveString(81188019), item[ResourceStrings.ResolveString(81187994)]).ToString() + ResourceStrings.ResolveString(81187035);
			text = text + (ResourceStrings.ResolveString(81188076), item[ResourceStrings.ResolveString(81188083)]).ToString() + ResourceStrings.ResolveString(81187035);
			text = text + (ResourceStrings.ResolveString(81188033), item[ResourceStrings.ResolveString(81188048)]).ToString() + ResourceStrings.ResolveString(81187035);
			text = text + (ResourceStrings.ResolveString(81187874), item[ResourceStrings.ResolveString(81187850)]).ToString() + ResourceStrings.ResolveString(81187035);
		}
		// The second search reuses one label and property pair from the first loop and adds its
		// own heading for each returned object.
		managementObjectSearcher = new ManagementObjectSearcher(ResourceStrings.ResolveString(81187084), ResourceStrings.ResolveString(81187869));
		foreach (ManagementObject item2 in managementObjectSearcher.Get())
		{
			text += ResourceStrings.ResolveString(81187953);
			text = text + (ResourceStrings.ResolveString(81188466), item2[ResourceStrings.ResolveString(81188430)]).ToString() + ResourceStrings.ResolveString(81187035);
			text = text + (ResourceStrings.ResolveString(81188275), item2[ResourceStrings.ResolveString(81188228)]).ToString() + ResourceStrings.ResolveString(81187035);
			text = text + (ResourceStrings.ResolveString(81188328), item2[ResourceStrings.ResolveString(81188351)]).ToString() + ResourceStrings.ResolveString(81187035);
		}
		managementObjectSearcher = new ManagementObjectSearcher(ResourceStrings.ResolveString(81187084), ResourceStrings.ResolveString(81188301));
		text += ResourceStrings.ResolveString(81188154);
		foreach (ManagementObject item3 in managementObjectSearcher.Get())
		{
			text = text + (
				ResourceStrings.ResolveString(81188198),
				item3[ResourceStrings.ResolveString(81188215)],
				ResourceStrings.ResolveString(81188167),
				Math.Round(Convert.ToDouble(item3[ResourceStrings.ResolveString(81188183)]) / 1024d / 1024d / 1024d, 2),
				ResourceStrings.ResolveString(81189542),
				item3[ResourceStrings.ResolveString(81189559)]
			).ToString() + ResourceStrings.ResolveString(81187035);
		}
		return text;
	}
}
