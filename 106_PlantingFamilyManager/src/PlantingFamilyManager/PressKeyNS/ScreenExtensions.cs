/*
 * Reads a monitor's DPI through Win32 and turns it into a scale factor for a WinForms Screen.
 * GetDpi finds the monitor from a point inside the screen's bounds and queries it. GetScale and
 * GetAngScale pass it the effective or angular DPI type and divide the horizontal value by 96.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PlantingFamilyManager.PressKeyNS
{
    public static class ScreenExtensions
    {
        [DllImport("User32.dll")]
        private static extern IntPtr MonitorFromPoint([In] System.Drawing.Point pt, [In] uint dwFlags);

        [DllImport("Shcore.dll")]
        private static extern IntPtr GetDpiForMonitor([In] IntPtr hmonitor, [In] DpiType dpiType, out uint dpiX, out uint dpiY);

        public static void GetDpi(this Screen screen, DpiType dpiType, out uint dpiX, out uint dpiY)
        {
            // Stepping one pixel in from the top-left corner keeps the point inside this screen
            // rather than on an edge it shares with a neighbour.
            var pnt = new System.Drawing.Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1);
            var hmonitor = MonitorFromPoint(pnt, 2); //MONITOR_DEFAULTTONEAREST
            GetDpiForMonitor(hmonitor, dpiType, out dpiX, out dpiY);
        }

        public static double GetScale(this Screen screen)
        {
            uint dpiX, dpiY;
            GetDpi(screen, DpiType.Effective, out dpiX, out dpiY);
            // 96 DPI is 100 % scaling, so 144 DPI yields 1.5; only dpiX is used.
            var scale = dpiX / 96.0;
            return scale;
        }

        public static double GetAngScale(this Screen screen)
        {
            uint dpiX, dpiY;
            GetDpi(screen, DpiType.Angular, out dpiX, out dpiY);
            var scale = dpiX / 96.0;
            return scale;
        }
    }
}
