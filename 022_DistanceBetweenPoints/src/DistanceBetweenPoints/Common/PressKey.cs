/*
 * Posts a key message to the main window of every running process named revit, not only the
 * current one.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace DistanceBetweenPoints.Common;

public static class PressKey
{
	[DllImport("user32.dll")]
	private static extern bool PostMessage(nint hWnd, uint Msg, int wParam, int lParam);

	[STAThread]
	public static void Esc()
	{
		foreach (Process item in Process.GetProcessesByName("revit"))
		{
			PostMessage(item.MainWindowHandle, 256u, 27, 0);
		}
	}
}
