using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CurbRampCreator.PressKeyNS
{
    public static class ScreenExtensions
    {
        // https://msdn.microsoft.com/en-us/library/windows/desktop/dd145062.aspx
        [DllImport("User32.dll")]
        private static extern IntPtr MonitorFromPoint([In] System.Drawing.Point pt, [In] uint dwFlags);

        // https://msdn.microsoft.com/en-us/library/windows/desktop/dn280510.aspx
        [DllImport("Shcore.dll")]
        private static extern IntPtr GetDpiForMonitor([In] IntPtr hmonitor, [In] DpiType dpiType, out uint dpiX, out uint dpiY);

        /// <summary>
        /// Gets the DPI ( dots per inch ) For a Screen
        /// </summary>
        /// <param name="screen">The screen object being extended.</param>
        /// <param name="dpiType">The kind of DPI to obtain</param>
        /// <param name="dpiX">The horizontal DPI value</param>
        /// <param name="dpiY">The vertical DPI value</param>
        public static void GetDpi(this Screen screen, DpiType dpiType, out uint dpiX, out uint dpiY)
        {
            // One pixel inside the top-left corner, so the point lies on this screen rather than
            // on a shared border.
            var pnt = new System.Drawing.Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1);
            // Nearest-monitor mode always yields a monitor handle, even if the point is off every
            // screen.
            var mon = MonitorFromPoint(pnt, 2/*MONITOR_DEFAULTTONEAREST*/);
            // The result is ignored; if the call fails, dpiX and dpiY keep whatever the call left
            // in them.
            GetDpiForMonitor(mon, dpiType, out dpiX, out dpiY);
        }

        public static double GetScale(this Screen screen)
        {
            uint dpiX, dpiY;
            screen.GetDpi(DpiType.Effective, out dpiX, out dpiY);
            // 96 DPI is 100% scaling, so 144 DPI gives 1.5 and 120 DPI gives 1.25.
            var scale = dpiX / 96.0;
            return scale;
        }

        /// <summary>
        /// Same as GetScale but from angular DPI; only the X value is used in both.
        /// </summary>
        public static double GetAngScale(this Screen screen)
        {
            uint dpiX, dpiY;
            screen.GetDpi(DpiType.Angular, out dpiX, out dpiY);
            var scale = dpiX / 96.0;

            return scale;
        }
    }
}
