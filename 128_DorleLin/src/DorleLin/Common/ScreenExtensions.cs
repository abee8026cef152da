/*
 * Extension methods that read a Screen's DPI through Win32. GetDpi finds the monitor at a point
 * one pixel inside the screen's top-left corner and asks Shcore for that monitor's DPI. GetScale
 * and GetAngScale turn the effective or angular horizontal DPI into a factor relative to 96.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DorleLin.Common
{
    public static class ScreenExtensions
    {
        [DllImport( "User32.dll" )]
        private static extern IntPtr MonitorFromPoint( [In] System.Drawing.Point pt, [In] uint dwFlags );

        [DllImport( "Shcore.dll" )]
        private static extern IntPtr GetDpiForMonitor( [In] IntPtr hmonitor, [In] DpiType dpiType, out uint dpiX, out uint dpiY );

        public static void GetDpi(this Screen screen, DpiType dpiType, out uint dpiX, out uint dpiY)
        {
            const uint effective = 2;
            GetDpiForMonitor( MonitorFromPoint(
                new System.Drawing.Point( screen.Bounds.Left + 1, screen.Bounds.Top + 1 ),
                effective ), dpiType, out dpiX, out dpiY );
        }

        public static double GetScale(this Screen screen)
        {
            uint dpiX;
            uint dpiY;
            screen.GetDpi( DpiType.Effective, out dpiX, out dpiY );

            // 96 DPI is the 100% baseline, so 144 DPI gives 1.5.
            return (double)dpiX / 96;
        }

        public static double GetAngScale(this Screen screen)
        {
            uint dpiX;
            uint dpiY;
            screen.GetDpi( DpiType.Angular, out dpiX, out dpiY );

            return (double)dpiX / 96;
        }
    }    
}
