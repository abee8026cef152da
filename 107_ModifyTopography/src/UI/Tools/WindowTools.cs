/*
 * Static helpers for placing plugin windows over Revit, finding Revit's WPF root window, turning a
 * GDI+ Bitmap into a frozen WPF image and checking for open windows. It also has user32 wrappers
 * that focus Revit, move the cursor and synthesize mouse clicks and key chords. The input helpers
 * go to whatever window is in the foreground, so Revit only receives them while it is in front,
 * which SetFocusToRevit can arrange.
 */
using static NordeZa.InterfaceTools.WindowTools;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ModifyTopography.Common.Settings;

namespace ModifyTopography.UI.Tools
{
    static class WindowTools
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        static extern void mouse_event(uint dwFlags, uint dx, uint dy, uint cButtons, uint dwExtraInfo);

        [DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool SetCursorPos(int x, int y);

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out System.Drawing.Point lpPoint);

        [DllImport("user32.dll", SetLastError = true)]
        static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

        /// <summary>
        /// Each click helper ORs a down flag and an up flag into one mouse_event call; with no move
        /// flag the dx and dy passed are not applied, so the click happens wherever the cursor
        /// already is.
        /// </summary>
        const int MOUSEEVENTF_LEFTDOWN = 0x02;
        const int MOUSEEVENTF_LEFTUP = 0x04;
        const int MOUSEEVENTF_RIGHTDOWN = 0x08;
        const int MOUSEEVENTF_RIGHTUP = 0x10;
        const int MOUSEEVENTF_MIDDLEDOWN = 0x0020;
        const int MOUSEEVENTF_MIDDLEUP = 0x0040;

        public static void SetStartupLocation(UIApplication uiapp, Window startView)
        {
            WindowProvider.SetRevitAsFather(startView, uiapp);
            System.Drawing.Point _locationPoint = WindowProvider.GetLocationPoint(uiapp);
            // Manual startup location is required, or WPF would override the Top and Left set next
            // when the window is shown.
            startView.WindowStartupLocation = WindowStartupLocation.Manual;
            startView.Top = _locationPoint.Y;
            startView.Left = _locationPoint.X;
        }

        /// <summary>
        /// Returns null when Revit's main handle has no WPF HwndSource, when its root visual is not
        /// a Window, or when the lookup throws.
        /// </summary>
        public static Window GetWindowRoot(UIApplication uiapp)
        {
            System.Windows.Media.Visual? rootVisual;

            try
            {
                HwndSource? wpfWindow = HwndSource.FromHwnd(uiapp.MainWindowHandle);
                rootVisual = wpfWindow?.RootVisual;
            }
            catch
            {
                rootVisual = null;
            }

            return rootVisual as Window;
        }

        public static BitmapImage ToBitmapImage(this Bitmap bitmap)
        {
            using (MemoryStream memoryForImg = new())
            {
                bitmap.Save(memoryForImg, System.Drawing.Imaging.ImageFormat.Png);
                // The stream is rewound so the decoder reads the PNG from its start; OnLoad
                // decodes it during EndInit, so the using block can dispose the stream, and Freeze
                // makes the image usable from other threads.
                memoryForImg.Position = 0;
                BitmapImage bitmapimage = new();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memoryForImg;
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();
                bitmapimage.Freeze();
                return bitmapimage;
            }
        }

        public static void DoLeftMouseClick()
        {
            mouse_event(MOUSEEVENTF_LEFTDOWN | MOUSEEVENTF_LEFTUP, (uint)System.Windows.Forms.Cursor.Position.X, (uint)System.Windows.Forms.Cursor.Position.Y, 0, 0);
        }

        public static void DoMiddleMouseClick()
        {
            mouse_event(MOUSEEVENTF_MIDDLEDOWN | MOUSEEVENTF_MIDDLEUP, (uint)System.Windows.Forms.Cursor.Position.X, (uint)System.Windows.Forms.Cursor.Position.Y, 0, 0);
        }

        public static void DoRightMouseClick()
        {
            mouse_event(MOUSEEVENTF_RIGHTDOWN | MOUSEEVENTF_RIGHTUP, (uint)System.Windows.Forms.Cursor.Position.X, (uint)System.Windows.Forms.Cursor.Position.Y, 0, 0);
        }

        public static void SetFocusToRevit()
        {
            IntPtr revitHandle = ComponentManager.ApplicationWindow;
            IntPtr curWnd = GetForegroundWindow();

            // SetForegroundWindow is only called when another window is in front.
            if (curWnd != revitHandle)
            {
                SetForegroundWindow(revitHandle);
            }
        }

        public static void SetCursorPosition(int x, int y)
        {
            SetCursorPos(x, y);
        }

        public static System.Drawing.Point GetCursorPosition()
        {
            GetCursorPos(out System.Drawing.Point pt);
            return pt;
        }

        public static bool IsWindowOpen<T>(string name = "") where T : Window
        {
            // An empty name checks for any open window of type T; otherwise a window's Name
            // property must match exactly.
            return string.IsNullOrEmpty(name) ? System.Windows.Application.Current.Windows.OfType<T>().Any() : System.Windows.Application.Current.Windows.OfType<T>().Any(window => window.Name.Equals(name));
        }

        /// <summary>
        /// Keys go down as Ctrl, Alt, then the digit, and come up in reverse order, with 10 ms
        /// pauses between steps; SendAltF7 follows the same pattern.
        /// </summary>
        public static void SendCtrlAltDigit(string digit)
        {
            PressCtrl();
            Thread.Sleep(10);
            PressAlt();
            Thread.Sleep(10);
            SendString(digit);
            Thread.Sleep(10);
            ReleaseAlt();
            Thread.Sleep(10);
            ReleaseCtrl();
        }

        public static void SendAltF7()
        {
            PressAlt();
            Thread.Sleep(10);
            PressF7();
            Thread.Sleep(10);
            ReleaseF7();
            Thread.Sleep(10);
            ReleaseAlt();
        }

        /// <summary>
        /// Each Release differs from its Press only by the 0x0002 flag, which makes keybd_event
        /// send a key-up.
        /// </summary>
        static void PressCtrl() => keybd_event(0xA2, 0, 0, 0);
        static void ReleaseCtrl() => keybd_event(0xA2, 0, 0x0002, 0);

        static void PressAlt() => keybd_event(0x12, 0, 0, 0);
        static void ReleaseAlt() => keybd_event(0x12, 0, 0x0002, 0);

        static void PressF7() => keybd_event(0x76, 0, 0, 0);
        static void ReleaseF7() => keybd_event(0x76, 0, 0x0002, 0);

        /// <summary>
        /// Each ASCII byte is sent directly as a virtual-key code, with a down and an up event. The
        /// input should therefore be digits or upper-case letters, whose ASCII codes equal their
        /// key codes.
        /// </summary>
        public static void SendString(string text)
        {
            byte[] chars = Encoding.ASCII.GetBytes(text);
            foreach (byte c in chars)
            {
                keybd_event(c, 0, 0, 0);
                keybd_event(c, 0, 0x0002, 0);
            }
        }
    }
}
