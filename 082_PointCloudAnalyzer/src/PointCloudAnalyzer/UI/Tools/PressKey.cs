/*
 * Simulates typing into another window by posting Win32 keyboard messages. Keys walks a string and
 * calls OneKey for each character. OneKey looks up the character's scan code and posts a key-down
 * message, then a key-up message, each with its lParam bits set. PostMessage only queues the
 * messages, so these calls return before the target window handles the keys.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;

namespace PointCloudAnalyzer.UI.Tools
{
    public static class PressKey
    {
        /// <summary>
        /// 键盘消息常量
        /// </summary>
        public enum KEYBOARD_MSG : uint
        {
            WM_KEYDOWN = 0x100, //Key down
            WM_KEYUP = 0x101,   //Key up
        };
        #region 外部接口

        /// <summary>
        /// 发送键盘消息
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="msg">参见KEYBOARD_MSG</param>
        /// <param name="wParam">字符的虚拟键码，例如：'A' 或 '3'</param>
        /// <param name="lParam"></param>
        /// <returns></returns>
#pragma warning disable SYSLIB1054 // 使用 "DllImportAttribute" 而不是 "LibraryImportAttribute" 生成在编译时封送的 P/Invoke
        [DllImport("USER32.DLL")]
#pragma warning restore SYSLIB1054 // 使用 "DllImportAttribute" 而不是 "LibraryImportAttribute" 生成在编译时封送的 P/Invoke
        public static extern bool PostMessage(IntPtr hWnd, uint msg, uint wParam, uint lParam);
        /// <summary>
        /// 获取字符的虚拟扫描码
        /// </summary>
        /// <param name="uCode">字符的虚拟键码，例如：48 或 65</param>
        /// <param name="uMapType"></param>
        /// <returns></returns>
#pragma warning disable SYSLIB1054 // 使用 "DllImportAttribute" 而不是 "LibraryImportAttribute" 生成在编译时封送的 P/Invoke
        [DllImport("user32.dll")]
#pragma warning restore SYSLIB1054 // 使用 "DllImportAttribute" 而不是 "LibraryImportAttribute" 生成在编译时封送的 P/Invoke
        private static extern uint MapVirtualKey(uint uCode, uint uMapType);
#pragma warning disable SYSLIB1054 // 使用 "DllImportAttribute" 而不是 "LibraryImportAttribute" 生成在编译时封送的 P/Invoke
        /// <summary>
        /// Unlike PostMessage, SendMessage waits until the target window has processed the message.
        /// </summary>
        [DllImport("USER32.DLL")]
#pragma warning restore SYSLIB1054 // 使用 "DllImportAttribute" 而不是 "LibraryImportAttribute" 生成在编译时封送的 P/Invoke
        public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, uint wParam, uint lParam);
#pragma warning disable SYSLIB1054 // 使用 "DllImportAttribute" 而不是 "LibraryImportAttribute" 生成在编译时封送的 P/Invoke
        /// <summary>
        /// A window that is not in the foreground may not act on posted key messages as if they
        /// were typed.
        /// </summary>
        [DllImport("user32.dll")]
#pragma warning restore SYSLIB1054 // 使用 "DllImportAttribute" 而不是 "LibraryImportAttribute" 生成在编译时封送的 P/Invoke
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        #endregion

        /// <summary>
        /// 模拟键盘输入一个按键
        /// </summary>
        /// <param name="handle">接受模拟输入的程序窗口句柄</param>
        /// <param name="letter">输入的按键</param>
        public static void OneKey(IntPtr handle, char letter)
        {
            //先获取该键的虚拟扫描码
            uint scanCode = MapVirtualKey(letter, 0);
            //组织lParam参数
            uint keyDownParam = 1 | scanCode << 16;
            // In lParam, bits 0–15 hold a repeat count of 1 and bits 16–23 the scan code. For
            // key-up, bits 30 and 31 mark the key as previously down and now released. For
            // example, scan code 0x20 gives 0x00200001 for key-down and 0xC0200001 for key-up.
            uint keyUpParam = 0xC0000001 | scanCode << 16;
            //发送2个windows消息
            PostMessage(handle, (uint)KEYBOARD_MSG.WM_KEYDOWN, letter, keyDownParam);
            // Posted after key-down so that the target's queue holds a complete press in order.
            PostMessage(handle, (uint)KEYBOARD_MSG.WM_KEYUP, letter, keyUpParam);
        }

        /// <summary>
        /// 模拟键盘连续输入按键
        /// </summary>
        /// <param name="revitHandle">目标窗口句柄</param>
        /// <param name="command">模拟按键，例如：“ABCDEFG”</param>
        public static void Keys(IntPtr revitHandle, string command)
        {
            // Each character is passed as its own virtual-key code, which matches for uppercase
            // letters and digits. An empty string posts nothing.
            foreach (char s in command)
                OneKey(revitHandle, s);
        }
    }
}
