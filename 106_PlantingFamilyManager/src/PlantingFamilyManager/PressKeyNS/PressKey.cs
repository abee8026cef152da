/*
 * Simulates typing into another window by posting Win32 key-down and key-up messages to its
 * handle, one character at a time. Keys walks the string in order and hands each character to
 * OneKey, which builds the lParam values the keyboard messages expect and queues both messages
 * without waiting for the target to handle them.
 */
using System;
using System.Runtime.InteropServices;

namespace PlantingFamilyManager.PressKeyNS
{
    public static class PressKey
    {
        [DllImport("user32.dll")]
        private static extern uint MapVirtualKey(uint uCode, uint uMapType);

        [DllImport("USER32.DLL")]
        public static extern bool PostMessage(IntPtr hWnd, uint msg, uint wParam, uint lParam);

        [DllImport("USER32.DLL")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, uint wParam, uint lParam);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        public static void OneKey(IntPtr handle, char letter)
        {
            // The character code is passed as a virtual-key code and mapped (map type 0) to its
            // hardware scan code.
            var scanCode = MapVirtualKey(letter, 0x00);
            // Bits 0–15 hold a repeat count of 1 and bits 16–23 hold the scan code, so a scan code
            // of 0x1E gives 0x001E0001.
            uint param_down = (0x00000001) | (scanCode << 16);
            // Key-up also sets bit 30 (key was down) and bit 31 (key is being released), so a scan
            // code of 0x1E gives 0xC01E0001.
            uint param_up = unchecked((uint)((unchecked((int)(0xC0000001)) | scanCode << 16)));

            PostMessage(handle, (uint)KEYBOARD_MSG.WM_KEYDOWN, letter, param_down);
            PostMessage(handle, (uint)KEYBOARD_MSG.WM_KEYUP, letter, param_up);
        }

        public static void Keys(IntPtr revitHandle, string command)
        {
            foreach (char item in command)
            {
                OneKey(revitHandle, item);
            }
        }

        public enum KEYBOARD_MSG : uint
        {
            WM_KEYDOWN = 0x0100,
            WM_KEYUP = 0x0101
        }
    }
}
