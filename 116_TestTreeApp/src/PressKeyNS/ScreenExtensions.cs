namespace TestTreeApp.PressKeyNS
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// A screen's scale: its DPI (of the kind <see cref="DpiType"/> names) against 96.
    /// </summary>
    public static class ScreenExtensions
    {
        [DllImport("User32.dll")]
        private static extern IntPtr MonitorFromPoint([In] Point pt, [In] uint dwFlags);

        [DllImport("Shcore.dll")]
        private static extern IntPtr GetDpiForMonitor([In] IntPtr hmonitor, [In] DpiType dpiType, out uint dpiX, out uint dpiY);

        public static void GetDpi(this Screen screen, DpiType dpiType, out uint dpiX, out uint dpiY)
        {
            var pnt = new Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1);
            var mon = MonitorFromPoint(pnt, 2);
            GetDpiForMonitor(mon, dpiType, out dpiX, out dpiY);
        }

        public static double GetScale(this Screen screen)
        {
            screen.GetDpi(DpiType.Effective, out var dpiX, out _);
            return dpiX / 96.0;
        }

        public static double GetAngScale(this Screen screen)
        {
            screen.GetDpi(DpiType.Angular, out var dpiX, out _);
            return dpiX / 96.0;
        }
    }
}
