/*
 * Extension methods on Screen that look up a monitor's DPI through the Win32 functions
 * MonitorFromPoint and GetDpiForMonitor, and turn the horizontal DPI into a scale factor relative
 * to 96 DPI.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NordeZa.InterfaceTools.WindowToolsNS.WindowLocationProviderNS
{
  public static class ScreenExtensions
  {
    [DllImport("User32.dll")]
    private static extern System.IntPtr MonitorFromPoint([In] Point pt, [In] uint dwFlags);

    [DllImport("Shcore.dll")]
    private static extern System.IntPtr GetDpiForMonitor(
      [In] System.IntPtr hmonitor, [In] DpiType dpiType, out uint dpiX, out uint dpiY);

    public static void GetDpi(this Screen screen, DpiType dpiType, out uint dpiX, out uint dpiY)
    {
      // Finds the monitor from the point one pixel inside the screen's top-left corner; flag 2
      // asks MonitorFromPoint for the nearest monitor if no monitor contains the point.
      GetDpiForMonitor(
        MonitorFromPoint(new Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1), 2),
        dpiType, out var dpiXLoc, out var dpiYLoc);
      dpiX = dpiXLoc;
      dpiY = dpiYLoc;
    }

    public static double GetScale(this Screen screen)
    {
      screen.GetDpi(DpiType.Effective, out var dpiX, out var dpiY);
      // Only the X DPI is used; for example, 144 DPI gives a scale of 144 / 96 = 1.5.
      return dpiX / (double) 96;
    }

    public static double GetAngScale(this Screen screen)
    {
      screen.GetDpi(DpiType.Angular, out var dpiX, out var dpiY);
      // Same as GetScale, but it uses the angular DPI type instead of the effective one.
      return dpiX / (double) 96;
    }
  }
}
