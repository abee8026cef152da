/*
 * Synthesizes keyboard input for the Revit session. Init stores the main window handle in a static
 * field that Esc needs, so that its posted key-down message reaches that window. The other methods
 * inject input through keybd_event, which goes to whichever window has focus. They press and
 * release keys, optionally with left Shift held.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS
{
    internal class PressKey : IPressKey
    {
        private const uint WmKeydown = 0x0100;
        private const int VkF5 = 0x1B;
        private const int VK_LSHIFT = 0xA0;
        private const int KEYEVENTF_KEYUP = 0x0002;

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        private static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern short VkKeyScan(char ch);

        static IntPtr _handle = IntPtr.Zero;

        [STAThread]
        public void Init(UIApplication uiapp)
        {
            _handle = uiapp.MainWindowHandle;
        }

        public void Esc()
        {
            // Esc button
            PostMessage(_handle, 0x100, 0x1B, 0);
        }

        public void EscFromKeyBoard()
        {
            // Esc button
            PushAndReleaseButtonFromKeybord(0x1B);
        }

        void PushAndReleaseButtonFromKeybord(byte code)
        {
            Push(code);
            Thread.Sleep(10);
            Release(code);
        }

        void Release(byte code)
        {
            keybd_event(code, 0, KEYEVENTF_KEYUP, 0);
        }

        void Push(byte code)
        {
            keybd_event(code, 0, 0, 0);
        }

        /// <summary>
        /// Left Shift stays held until ReleaseShift is called, so the two calls must be paired or
        /// later input stays shifted.
        /// </summary>
        public void PushShift()
        {
            Push(VK_LSHIFT);
        }

        public void ReleaseShift()
        {
            Release(VK_LSHIFT);
        }

        /// <summary>
        /// Each ASCII character is mapped to its key code for the current layout, with Shift when
        /// needed.
        /// </summary>
        public void SendString(string text)
        {
            // ASCII encoding turns each non-ASCII character into '?', so such characters are typed
            // as '?' rather than skipped.
            var bytes = Encoding.ASCII.GetBytes(text);
            for (var i = 0; i < bytes.Length; i++)
            {
                // VkKeyScan packs the key code in the low byte and the shift state in the high
                // byte; -1 means the current layout has no key for the character, so it is
                // skipped.
                short vk = VkKeyScan((char)bytes[i]);
                if (vk == -1) continue;
                var b = (byte)vk;
                // Bit 0x100 is the Shift flag: a return of 0x0141 gives key code 0x41 typed with
                // left Shift held around it.
                bool shift = (vk & 0x100) != 0;
                if (shift) Push(VK_LSHIFT);
                // key down
                keybd_event(b, 0, 0, 0);

                // key up
                keybd_event(b, 0, KEYEVENTF_KEYUP, 0);
                if (shift) Release(VK_LSHIFT);
            }
        }
    }
}
