using System;
using System.Runtime.InteropServices;
using TreeAreaOutline.Handlers.WindowsHandlers;

namespace TreeAreaOutline.Utilities
{
    /// <summary>
    /// Presses keys and the mouse's left button for the pick loop.
    /// </summary>
    public class PressKeyEntity
    {
        private const uint MOUSEEVENTF_LEFTDOWN = 0x0002;
        private const uint VK_ESCAPE = 0x1B;

        [DllImport("user32.dll")]
        private static extern void mouse_event(uint dwFlags, uint dx, uint dy, uint dwData, UIntPtr dwExtraInfo);

        /// <summary>
        /// Ends the pick running in the window (the host takes Escape as cancelling it).
        /// </summary>
        public void PressEscape(IntPtr window)
        {
            PressKey.PostMessage(window, Handlers.NativeMethods.WM_KEYDOWN, VK_ESCAPE, 0);
        }

        /// <summary>
        /// Presses the left button where the pointer is.
        /// </summary>
        public void PressLeftButton()
        {
            mouse_event(MOUSEEVENTF_LEFTDOWN, 0, 0, 0, UIntPtr.Zero);
        }
    }
}
