/*
 * Extension methods that read a screen's monitor DPI through Win32 and turn it into a scale factor
 * relative to 96 DPI.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ML.NewPickObjectAndOptionsBar.Handlers
{
	public static class ScreenExtensions
	{
		[DllImport("User32.dll")]
		private static extern IntPtr MonitorFromPoint([In] System.Drawing.Point p, [In] uint dwFlags);

		[DllImport("Shcore.dll")]
		private static extern IntPtr GetDpiForMonitor(
			[In] IntPtr hmonitor,
			[In] DpiType dpiType,
			out uint dpiX,
			out uint dpiY);

		public static void GetDpi(this Screen screen, DpiType dpiType, out uint dpiX, out uint dpiY)
		{
			// A point one pixel inside the top-left corner identifies the monitor that owns the
			// screen.
			var pnt = new System.Drawing.Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1);
			var mon = MonitorFromPoint(pnt, 2/*MONITOR_DEFAULTTONEAREST*/);
			GetDpiForMonitor(mon, dpiType, out dpiX, out dpiY);
		}

		/// <summary>
		/// Effective DPI divided by 96; for example, 144 DPI gives 1.5.
		/// </summary>
		public static double GetScale(this Screen screen)
		{
			uint dpiX, dpiY;
			GetDpi(screen, DpiType.Effective, out dpiX, out dpiY);
			return ((double)dpiX) / 96;
		}

		public static double GetAngScale(this Screen screen)
		{
			uint dpiX, dpiY;
			GetDpi(screen, DpiType.Angular, out dpiX, out dpiY);
			return ((double)dpiX) / 96;
		}
	}
}
