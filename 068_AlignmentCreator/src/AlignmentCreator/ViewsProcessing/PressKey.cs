/*
 * Simulates typing into a window through Win32 messages. Keys walks a string, and for each
 * character OneKey posts a key-down and then a key-up message to the given handle. The character
 * code goes into wParam, and the scan code from MapVirtualKey goes into bits 16 and up of lParam.
 * PostMessage only queues messages, so the target window's thread processes the keys later.
 */
using System;
using System.Numerics;
using System.Runtime.InteropServices;

namespace AlignmentCreator.ViewsProcessing
{
    public static class PressKey
    {
        public enum KEYBOARD_MSG : uint
        {
            WM_KEYDOWN = 256,
            WM_KEYUP = 257,
        }

        [return: MarshalAs(UnmanagedType.Bool)]
        [DllImport("USER32.DLL", EntryPoint = "PostMessage")]
        public static extern bool PostMessage(
            nint hWnd,
            [MarshalAs(UnmanagedType.U4)] uint msg,
            [MarshalAs(UnmanagedType.U4)] uint wParam,
            [MarshalAs(UnmanagedType.U4)] uint lParam);

        [DllImport("user32.dll", EntryPoint = "MapVirtualKey")]
        private static extern uint MapVirtualKey(
            [MarshalAs(UnmanagedType.U4)] uint code, 
            [MarshalAs(UnmanagedType.U4)] uint mapType);

        [DllImport("USER32.DLL", EntryPoint = "SendMessage")]
        public static extern nint SendMessage(
            nint hWnd, 
            [MarshalAs(UnmanagedType.U4)] uint msg, 
            [MarshalAs(UnmanagedType.U4)] uint wParam, 
            [MarshalAs(UnmanagedType.U4)] uint lParam);

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern bool SetForegroundWindow(nint hWnd);

        public static void OneKey(nint handle, char letter)
        {
            // Map type 0 converts a virtual-key code to a scan code. The character is used
            // directly as the virtual-key code, which holds for digits and uppercase letters.
            uint num = PressKey.MapVirtualKey(Convert.ToUInt32(letter), 0U);
            // Key-down carries a repeat count of 1 in the low bits, and key-up combines the same
            // scan code with a fixed set of high-order flag bits.
            uint lParam = 1U | (num << 16);
            uint lParam2 = 3221225473U | (num << 16);
            PressKey.PostMessage(handle, 256U, Convert.ToUInt32(letter), lParam);
            PressKey.PostMessage(handle, 257U, Convert.ToUInt32(letter), lParam2);
        }

        public static void Keys(nint revitHandle, string command)
        {
            string text = command;
            // Characters are sent in string order, and an empty string sends nothing.
            for (int i = 0; i < text.Length; i++)
            {
                char letter = text[i];
                PressKey.OneKey(revitHandle, letter);
            }
        }
    }
}
