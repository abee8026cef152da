using System;
using System.Runtime.InteropServices;

namespace CurbRampCreator.PressKeyNS
{
    /// <summary>
    /// PressKey - 키보드 이벤트를 시뮬레이션하는 유틸리티 클래스
    /// </summary>
    public static class PressKey
    {
        /// <summary>
        /// 키보드 메시지 타입
        /// </summary>
        public enum KEYBOARD_MSG : uint
        {
            WM_KEYDOWN = 0x100,
            WM_KEYUP = 0x101
        }

        [DllImport("USER32.DLL")]
        public static extern bool PostMessage(IntPtr hWnd, uint msg, uint wParam, uint lParam);

        [DllImport("user32.dll")]
        static extern uint MapVirtualKey(uint uCode, uint uMapType);

        [DllImport("USER32.DLL")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, uint wParam, uint lParam);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// 특정 창에 키 입력을 보낸다
        /// </summary>
        public static void OneKey(IntPtr handle, char letter)
        {
            uint virtualKey = MapVirtualKey(letter, 0);
            // The lParam carries a repeat count of 1 in its low word and the value from
            // MapVirtualKey in bits 16 and up.
            uint scanCode = 0x01 | (virtualKey << 0x10);
            // Setting bits 30 and 31 marks the message as a key release of a key that was down, as
            // WM_KEYUP expects.
            uint bitFlags = 0xC0000001 | (virtualKey << 0x10);
            // The char itself is passed as the virtual-key code, which only lines up for
            // characters whose code matches their key, such as uppercase letters and digits.
            PostMessage(handle, (uint)KEYBOARD_MSG.WM_KEYDOWN, letter, scanCode);
            PostMessage(handle, (uint)KEYBOARD_MSG.WM_KEYUP, letter, bitFlags);
        }

        /// <summary>
        /// 명령어 문자열을 키 입력으로 변환하여 전송
        /// </summary>
        public static void Keys(IntPtr revitHandle, string command)
        {
            // Each character is posted as its own down/up pair; an empty command sends nothing.
            foreach (char item in command)
            {
                OneKey(revitHandle, item);
            }
        }
    }

    /// <summary>
    /// Windows 핸들을 IWin32Window로 래핑하는 클래스
    /// </summary>
    public class JtWindowHandle : System.Windows.Forms.IWin32Window
    {
        private readonly IntPtr _mHandle;

        /// <summary>
        /// 새로운 JtWindowHandle 생성자
        /// </summary>
        public JtWindowHandle(IntPtr h)
        {
            _mHandle = h;
        }

        /// <summary>
        /// 창 핸들 반환
        /// </summary>
        public IntPtr Handle
        {
            get { return _mHandle; }
        }
    }
}
