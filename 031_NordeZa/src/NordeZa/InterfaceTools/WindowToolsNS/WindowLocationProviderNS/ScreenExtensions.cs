using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Windows = System.Windows;

namespace NordeZa.InterfaceTools.WindowToolsNS.WindowLocationProviderNS;

public static class ScreenExtensions {

    /// <summary>
    /// The defaultFunc value 2 selects the nearest monitor when the point lies on none.
    /// </summary>
    [DllImport("User32.dll")]
    private static extern nint MonitorFromPoint([In] Point p, [In] uint defaultFunc);

    [DllImport("Shcore.dll")]
    private static extern nint GetDpiForMonitor(
        [In] nint monitor,
        [In] DpiType dpiType,
        out uint dpiX,
        out uint dpiY);

    /// <summary>
    /// Gets the DPI values from the given 
    /// screen object.
    /// </summary>
    /// <param name="screen">The screen object to extend.</param>
    /// <param name="dpiType">The DPI type to fetch.</param>
    /// <param name="dpiX">The horizontal DPI value.</param>
    /// <param name="dpiY">The vertical DPI value.</param>
    public static void GetDpi(this Screen screen, DpiType dpiType, out uint dpiX, out uint dpiY) {
        // Uses the point one pixel inside the top-left corner, so it falls within this screen and
        // not on a shared edge.
        GetDpiForMonitor(
            MonitorFromPoint(
                new Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1),
                2),
            dpiType,
            out dpiX,
            out dpiY
        );
    }

    /// <summary>
    /// Returns the horizontal effective DPI relative to the 96 DPI baseline. For example, 144 DPI
    /// gives 1.5. Only the X value is used.
    /// </summary>
    public static double GetScale(this Screen screen)
    {
        uint x, y;
        screen.GetDpi(DpiType.Effective, out x, out y);
        return x / 96d;
    }
    /// <summary>
    /// Same as GetScale, but uses angular DPI.
    /// </summary>
    public static double GetAngScale(this Screen screen)
    {
        uint x, y;
        screen.GetDpi(DpiType.Angular, out x, out y);
        return x / 96d;
    }
}
