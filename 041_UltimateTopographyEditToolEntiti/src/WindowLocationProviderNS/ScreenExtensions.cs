/*
 * Reads per-monitor DPI through the Windows API and turns it into a scale factor relative to 96
 * DPI, either for the screen holding Revit's main window or for any given screen.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Autodesk.Revit.UI;
using DrawingPoint = System.Drawing.Point;
using MyScreen = System.Windows.Forms.Screen;

namespace UltimateTopographyEditTool.Entities.WindowLocationProviderNS;

public static class ScreenExtensions
{
    [DllImport("User32.dll")]
    private static extern IntPtr MonitorFromPoint([In] DrawingPoint pt, [In] uint dwFlags);

    [DllImport("Shcore.dll")]
    private static extern IntPtr GetDpiForMonitor([In] IntPtr hmonitor, [In] DpiType dpiType, out uint dpiX, out uint dpiY);

    public static uint GetEffectiveDpi(UIApplication uiApp)
    {
        GetDpi(MyScreen.FromHandle(uiApp.MainWindowHandle), DpiType.Effective, out uint dpiX, out _);
        return dpiX;
    }

    public static void GetDpi(this MyScreen screen, DpiType dpiType, out uint dpiX, out uint dpiY)
    {
        // A point one pixel inside the screen's top-left corner identifies its monitor, and flag 2
        // falls back to the nearest monitor.
        var pnt = new DrawingPoint(screen.Bounds.Left + 1, screen.Bounds.Top + 1);
        var mon = MonitorFromPoint(pnt, 2/*MONITOR_DEFAULTTONEAREST*/);
        GetDpiForMonitor(mon, dpiType, out dpiX, out dpiY);
    }

    public static double GetScale(this MyScreen screen)
    {
        GetDpi(screen, DpiType.Effective, out uint dpiX, out _);
        // For example, an effective DPI of 144 gives a scale of 1.5.
        return dpiX / 96.0;
    }

    public static double GetAngScale(this MyScreen screen)
    {
        GetDpi(screen, DpiType.Angular, out uint dpiX, out _);
        return dpiX / 96.0;
    }
}
