/*
 * Synthesizes keyboard input through user32 keybd_event, typing a string key by key and holding or
 * releasing Ctrl and Alt. Init stores Revit's main window handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Autodesk.Revit.UI;

namespace InsertCivilData.Entities.PressKeyNS
{
    internal class PressKey : IPressKey
    {
        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        static extern bool PostMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);
        
        private const int WM_CHAR = 0x0102;
        private IntPtr _handle;
        private const uint WmKeydown = 0x0100;
        private const uint WM_KEYUP = 0x0101;
        private const int KEYEVENTF_KEYUP = 0x0002;
        private const byte VK_MENU = 0x12;
        public const int VK_LCONTROL = 0xA2;
        public void Init(UIApplication uiapp)
        {
            _handle = uiapp.MainWindowHandle;
        }
        [DllImport("user32.dll", SetLastError = true)]
        static extern void keybd_event(byte bVk,
            byte bScan, int dwFlags, int dwExtraInfo);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern short VkKeyScan(char ch);
        
        public void SendString(string text)
        {
            // Each ASCII character is mapped to its key code for the current layout, with Shift
            // when needed.
            var charbuf = Encoding.ASCII.GetBytes(text);
            foreach (var ch in charbuf)
            {
                // VkKeyScan returns -1 when no key on the layout produces the character, and that
                // character is skipped; characters outside ASCII arrive as '?' from the encoding.
                short vk = VkKeyScan((char)ch);
                if (vk == -1) continue;
                // Bit 0x100 of the result flags Shift; 0xA0 is left Shift, pressed before the key
                // and released after it. The byte cast keeps the key code in the low byte.
                bool shift = (vk & 0x100) != 0;
                if (shift) keybd_event(0xA0, 0, 0, 0);
                keybd_event((byte)vk, 0, 0, 0);
                keybd_event((byte)vk, 0, KEYEVENTF_KEYUP , 0);
                if (shift) keybd_event(0xA0, 0, KEYEVENTF_KEYUP, 0);
            }
        }

        /// <summary>
        /// Leaves left Ctrl held until ReleaseCtrl is called; PressAlt and ReleaseAlt pair the same
        /// way.
        /// </summary>
        public void PressCtrl()
        {
            keybd_event(VK_LCONTROL, 0,0,0);
        }

        public void ReleaseCtrl()
        {
            keybd_event(VK_LCONTROL, 0,KEYEVENTF_KEYUP,0);
        }

        public void PressAlt()
        {
            keybd_event(VK_MENU, 0,0,0);
        }
        public void ReleaseAlt()
        {
            keybd_event(VK_MENU, 0,KEYEVENTF_KEYUP,0);
        }
    }
    
}
