/*
 * Sends an Escape key press to Revit, either as a keydown message posted to the main window handle
 * stored by Init, or as a synthesized press and release through the system keyboard input. Init
 * must run before Esc, since Esc posts to whatever handle is stored.
 */
using System;
using System.Windows.Input;
using System.Windows.Interop;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Enumerable = System.Linq.Enumerable;

namespace EnvTopo.Entities
{
    static class PressKey
    {
        /// <summary>
        /// Stays IntPtr.Zero until Init stores the Revit main window handle.
        /// </summary>
        private static IntPtr _handle = IntPtr.Zero;

        private const UInt32 WmKeydown = 0x0100;

        private const int VkF5 = 27;
        private const int KEYEVENTF_KEYUP = 0x0002;

        /// <summary>
        /// Инициализация. Вызывается до вызова каких либо остальных методов.
        /// </summary>        
        /// <param name="uiapp">UIApplication</param>
        [STAThread]
        public static void Init(UIApplication uiapp)
        {
            _handle = uiapp.MainWindowHandle;
        }
        
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern bool PostMessage(IntPtr hWnd, UInt32 msg, int wParam, int lParam);

        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

        /// <summary>
        /// Нажать Esc.
        /// </summary>
        public static void Esc()
        {
            // Only the keydown message is posted, with lParam 0. PostMessage queues it for the
            // window and returns without waiting for it to be handled.
            PostMessage(_handle, WmKeydown, System.Windows.Input.KeyInterop.VirtualKeyFromKey(System.Windows.Input.Key.Escape), 0);                        
        }
        public static void EscFromKeyBoard()
        {
            // keybd_event injects input into the system stream, so the press and release reach
            // whichever window has keyboard focus, not necessarily the stored handle. The second
            // call, with KEYEVENTF_KEYUP, releases the key.
            keybd_event((byte)System.Windows.Input.KeyInterop.VirtualKeyFromKey(System.Windows.Input.Key.Escape), 0, 0, 0);
            keybd_event((byte)System.Windows.Input.KeyInterop.VirtualKeyFromKey(System.Windows.Input.Key.Escape), 0, KEYEVENTF_KEYUP, 0);
        }
    }
}
