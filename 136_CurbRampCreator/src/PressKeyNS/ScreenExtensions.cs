/*
 * Reads the DPI of the monitor that holds a WinForms Screen through Win32 calls and turns it into
 * a scale factor against the 96 DPI baseline. GetScale and GetAngScale both go through GetDpi and
 * differ only in the DPI type they request.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CurbRampCreator.PressKeyNS
{
    /// <summary>
    /// 스크린 관련 확장 기능을 제공하는 정적 클래스
    /// </summary>
    public static class ScreenExtensions
    {
        [DllImport("User32.dll")]
        private static extern IntPtr MonitorFromPoint([In] Point pt, [In] uint dwFlags);

        [DllImport("Shcore.dll")]
        private static extern IntPtr GetDpiForMonitor([In] IntPtr hmonitor, [In] DpiType dpiType,
            out uint dpiX, out uint dpiY);

        public static void GetDpi(this Screen screen, DpiType dpiType, out uint dpiX, out uint dpiY)
        {
            // A point one pixel inside the top-left corner of the screen bounds identifies the
            // monitor that owns this screen.
            System.Drawing.Point pnt = new System.Drawing.Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1);
            IntPtr mon = MonitorFromPoint(pnt, 2);
            GetDpiForMonitor(mon, dpiType, out dpiX, out dpiY);
        }

        public static double GetScale(this Screen screen)
        {
            uint dpiX, dpiY;
            GetDpi(screen, DpiType.Effective, out dpiX, out dpiY);

            // Only the horizontal DPI is used, so 144 dpi gives 144 / 96 = 1.5.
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
