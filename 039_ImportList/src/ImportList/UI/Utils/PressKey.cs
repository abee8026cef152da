/*
 * Types text into a window by posting keyboard messages: Keys walks the string one character at a
 * time, and OneKey posts a WM_KEYDOWN and then a WM_KEYUP for each character. Because the messages
 * are posted, the calls return before the target window handles them.
 */
using System;
using System.Runtime.InteropServices;

#pragma warning disable S4200 // Native methods should be wrapped

//Отправка нажатий клавиш в Revit
//https://forums.autodesk.com/t5/revit-api-forum/sendkeys-to-revit/td-p/7872859

namespace ImportList.UI.Utils
{
    /// <summary>
    /// Static class for interacting with Windows messages.
    /// </summary>
    public static class PressKey
    {
        /// <summary>
        /// Методы из библиотеки WinAPI
        /// http://www.pinvoke.net/default.aspx/user32.postmessage
        /// </summary>
        [DllImport("USER32.DLL")]
        public static extern bool PostMessage(IntPtr hWnd, uint msg, uint wParam, uint lParam);

        [DllImport("USER32.DLL")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, uint wParam, uint lParam);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern uint MapVirtualKey(uint uCode, uint uMapType);

        //Константы для получения младшего и старшего слова из двойного слова
        //http://msdn.microsoft.com/ru-ru/library/windows/desktop/ms632633(v=vs.85).aspx
        private const uint WORD = 16;

        //Параметры сообщений WM_KEYDOWN, WM_KEYUP
        //http://msdn.microsoft.com/ru-ru/library/windows/desktop/ms646281(v=vs.85).aspx
        public enum KEYBOARD_MSG : uint
        {
            WM_KEYDOWN = 0x0100,
            WM_KEYUP = 0x0101
        }

        public static void OneKey(IntPtr handle, char letter) 
        {
            // Map type 0 turns the character, used as a virtual-key code, into a scan code.
            uint uScanCode = MapVirtualKey(letter, 0);

            // lParam holds a repeat count of 1 in bits 0–15 and the scan code from bit 16. Key up
            // also sets bits 30 and 31, hence 0xC0000001. For scan code 0x1E, key down is
            // 0x001E0001 and key up is 0xC01E0001.
            uint lParamKeyDown = 0x00000001 | (uScanCode << (int)WORD);
            uint lParamKeyUp = 0xC0000001 | (uScanCode << (int)WORD);

            PostMessage(handle, (uint)KEYBOARD_MSG.WM_KEYDOWN, letter, lParamKeyDown);
            PostMessage(handle, (uint)KEYBOARD_MSG.WM_KEYUP, letter, lParamKeyUp);
        }

        public static void Keys(IntPtr revitHandle, string command)
        {
            string keyStr = command;

            for (int i = 0; i < keyStr.Length; i++)
            {
                char letter = keyStr[i];

                OneKey(revitHandle, letter);
            }
        }
    }
}
