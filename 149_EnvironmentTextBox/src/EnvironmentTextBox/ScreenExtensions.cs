using System;
using WindowLocationProviderNS;

namespace EnvironmentTextBox
{
    public static class ScreenExtensions
    {
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        private static extern IntPtr MonitorFromPoint([System.Runtime.InteropServices.In] System.Drawing.Point pt,
            [System.Runtime.InteropServices.In] uint dwFlags);

        [System.Runtime.InteropServices.DllImport("Shcore.dll")]
        private static extern IntPtr GetDpiForMonitor([System.Runtime.InteropServices.In] IntPtr hmonitor,
            [System.Runtime.InteropServices.In] DpiType dpiType,
            [System.Runtime.InteropServices.Out] out uint dpiX,
            [System.Runtime.InteropServices.Out] out uint dpiY);

        public static void GetDpi(this System.Windows.Forms.Screen screen, DpiType dpiType, out uint dpiX, out uint dpiY)
        {
            // One pixel inside the top-left corner is sure to lie on this screen, so the monitor
            // found for it is this one.
            var pnt = new System.Drawing.Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1);
            IntPtr hmonitor = MonitorFromPoint(pnt, 2);
            GetDpiForMonitor(hmonitor, dpiType, out dpiX, out dpiY);
        }

        public static double GetScale(this System.Windows.Forms.Screen screen)
        {
            GetDpi(screen, DpiType.Effective, out uint dpi, out _);
            // 96 DPI is scale 1. Example: 144 gives 1.5.
            double scale = dpi / 96.0;
            return scale;
        }

        public static double GetAngScale(this System.Windows.Forms.Screen screen)
        {
            GetDpi(screen, DpiType.Angular, out uint dpi, out _);
            double scale = dpi / 96.0;
            return scale;
        }
    }
}
