using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using System;
using System.Diagnostics;
using System.Windows.Interop;
using System.Windows.Media;
using SD = System.Drawing;
using SW = System.Windows;

namespace CurbRampCreator.PressKeyNS
{
    // create this so that we can host the control
    // https://msdn.microsoft.com/en-us/library/system.windows.interop.hwndsource.aspx
    public class JtWindowHandle : System.Windows.Forms.IWin32Window
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        readonly IntPtr _hwnd;

        public JtWindowHandle(IntPtr h)
        {
            _hwnd = h;
        }

        public IntPtr Handle
        {
            get { return _hwnd; }
        }
    }

    /// <summary>
    /// Simulates key presses on a window through the Win32 message queue.
    /// </summary>
    public static class PressKey
    {
        /// <summary>
        /// Only the two messages OneKey posts; values are the Win32 message codes.
        /// </summary>
        public enum KEYBOARD_MSG : uint
        {
            WM_KEYDOWN = 0x0100,
            WM_KEYUP = 0x101
        }

        /// <summary>
        /// Simulates a key press / key up event.
        /// </summary>
        /// <param name="hWnd">
        /// Handle of the window that receives the message.
        /// </param>
        /// <param name="msg">
        /// a winapi command "Type"  event either (KEYBOARD_MSG.WM_KEYDOWN) | (KEYBOARD_MSG.WM_UP).
        /// </param>
        /// <param name="wParam">
        /// EncodedKeyState passed in, for our purposes it's the virtual key of the letter.
        /// </param>
        /// <param name="lParam">
        ///  HWORD(0) nRepeat, HWORD(1) keyCode, HWORD(2) nContent, HWORD(4) cCheck
        /// </param>
        /// <returns>
        /// true/false : depending on process acceptance of windows messaging stack event(s).
        /// </returns>
        [System.Runtime.InteropServices.DllImport("USER32.DLL")]
        public static extern bool PostMessage(IntPtr hWnd, UInt32 msg, UInt32 wParam, UInt32 lParam);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern uint MapVirtualKey(uint uCode, uint uMapType);

        [System.Runtime.InteropServices.DllImport("USER32.DLL")]
        public static extern IntPtr SendMessage(IntPtr hWnd, UInt32 msg, UInt32 wParam, UInt32 lParam);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// press one key
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="letter"></param>
        public static void OneKey(IntPtr handle, char letter)
        {
            // Map type 0 turns a virtual key into a scan code; the char is passed as the virtual
            // key.
            uint virtualKey = MapVirtualKey(letter, 0);
            // Low word of lParam is a repeat count of 1; the scan code from MapVirtualKey goes
            // into bits 16 and up.
            uint keyMsg = (uint)1 | ((uint)virtualKey << 16);
            // Key-up lParam keeps the same scan code in bits 16 and up, combined with the
            // constant's own flag bits.
            uint TransitionState = (uint)3221225473 | ((uint)virtualKey << 16);
            // wParam is the character itself, so this only matches the virtual key for characters
            // whose code equals their key code, such as uppercase letters and digits.
            PostMessage(handle, (uint)KEYBOARD_MSG.WM_KEYDOWN, (UInt32)letter, keyMsg);
            PostMessage(handle, (uint)KEYBOARD_MSG.WM_KEYUP, (UInt32)letter, TransitionState);
        }

        /// <summary>
        /// press a combination of keys
        /// </summary>
        /// <param name="revitHandle"></param>
        /// <param name="command"></param>
        public static void Keys(IntPtr revitHandle, String command)
        {
            // Each character is posted as its own down/up pair in string order; PostMessage
            // returns at once, so the keys are only queued, not yet handled, when this returns.
            foreach (char ch in command)
            {
                OneKey(revitHandle, ch);
            }
        }

    }
}
