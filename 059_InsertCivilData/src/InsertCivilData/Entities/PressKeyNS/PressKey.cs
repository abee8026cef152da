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
        /// <summary>
        /// Must run before any key sending that uses the main window handle.
        /// </summary>
        public void Init(UIApplication uiapp)
        {
            _handle = uiapp.MainWindowHandle;
        }
        [DllImport("user32.dll", SetLastError = true)]
        static extern void keybd_event(byte bVk,
            byte bScan, int dwFlags, int dwExtraInfo);
        
        public void SendString(string text)
        {
            // Each ASCII byte is sent as a virtual-key code, which matches only for characters
            // such as digits and capital letters.
            var charbuf = Encoding.ASCII.GetBytes(text);
            foreach (var ch in charbuf)
            {
                keybd_event(ch, 0, 0, 0);
                keybd_event(ch, 0, KEYEVENTF_KEYUP , 0);
            }
        }

        /// <summary>
        /// Stays held until ReleaseCtrl is called; the caller must pair them.
        /// </summary>
        public void PressCtrl()
        {
            keybd_event(VK_LCONTROL, 0,0,0);
        }

        public void ReleaseCtrl()
        {
            keybd_event(VK_LCONTROL, 0,KEYEVENTF_KEYUP,0);
        }

        /// <summary>
        /// Stays held until ReleaseAlt is called.
        /// </summary>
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
