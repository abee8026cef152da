/*
 * Types a string into another window by posting a Win32 key-down and then a key-up message for
 * each character, with lParam built from the character's scan code.
 */
using System.Runtime.InteropServices;

namespace ImportList.UI.Utils
{
    public static class PressKey
    {
        [DllImport("user32.dll")]
        private static extern uint MapVirtualKey(uint uCode, uint uMapType);

        [DllImport("USER32.DLL")]
        public static extern bool PostMessage(nint hWnd, uint msg, uint wParam, uint lParam);

        [DllImport("USER32.DLL")]
        public static extern nint SendMessage(nint hWnd, uint msg, uint wParam, uint lParam);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(nint hWnd);

        public static void OneKey(nint handle, char letter)
        {
            // Map type 0 converts the character's value, used as a virtual-key code, into a scan
            // code.
            var virtualKey = MapVirtualKey(letter, 0);
            // lParam sets a repeat count of 1 in bits 0–15 and the scan code in bits 16–23; the
            // key-up value also sets bits 30 and 31, the previous-state and transition flags.
            var keyDown = 0x00000001 | (virtualKey << 16);
            var keyUp = 0xC0000001 | (virtualKey << 16);
            PostMessage(handle, (uint)KEYBOARD_MSG.WM_KEYDOWN, letter, keyDown);
            PostMessage(handle, (uint)KEYBOARD_MSG.WM_KEYUP, letter, keyUp);
        }

        public static void Keys(nint revitHandle, string command)
        {
            // PostMessage queues each message and returns at once, so the characters are sent in
            // string order without waiting for the window to handle them.
            foreach (var letter in command)
                OneKey(revitHandle, letter);
        }

        public enum KEYBOARD_MSG : uint
        {
            WM_KEYDOWN = 0x0100,
            WM_KEYUP = 0x0101
        }
    }
}
