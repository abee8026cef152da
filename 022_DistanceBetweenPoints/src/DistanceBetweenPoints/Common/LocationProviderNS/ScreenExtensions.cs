/*
 * Reads a monitor's DPI through Win32 and turns it into a scale factor relative to 96 DPI.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DistanceBetweenPoints.Common.LocationProviderNS;

public static class ScreenExtensions
{
	[DllImport("User32.dll")]
	private static extern IntPtr MonitorFromPoint([In] Point pt, [In] uint dwFlags);

	[DllImport("Shcore.dll")]
	private static extern IntPtr GetDpiForMonitor([In] IntPtr hmonitor, [In] DpiType dpiType, out uint dpiX, out uint dpiY);

	public static void GetDpi(this Screen screen, DpiType dpiType, out uint dpiX, out uint dpiY)
	{
		// The monitor is found from a point one pixel inside the screen's top-left corner.
		GetDpiForMonitor(MonitorFromPoint(new Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1), 2u), dpiType, out dpiX, out dpiY);
	}

	public static double GetScale(this Screen screen)
	{
		screen.GetDpi(DpiType.Effective, out var dpiX, out var _);
		// Only the horizontal DPI is used; for example, 144 dpi gives 1.5.
		return dpiX / 96.0;
	}

	public static double GetAngScale(this Screen screen)
	{
		screen.GetDpi(DpiType.Angular, out var dpiX, out var _);
		return dpiX / 96.0;
	}
}
