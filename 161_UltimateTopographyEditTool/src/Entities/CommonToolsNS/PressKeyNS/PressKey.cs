using Autodesk.Revit.UI;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS
{
    /// <summary>
    /// Класс для работы с нажатием клавиш на клавиатуре
    /// </summary>
    internal class PressKey : IPressKey
    {
        const uint WmKeydown = 0x100;
        const int VkF5 = 0x1B;
        const int VK_LSHIFT = 0xA0;
        const int KEYEVENTF_KEYUP = 0x0002;
        static IntPtr _handle = IntPtr.Zero;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern short VkKeyScan(char ch);

        /// <summary>
        /// Инициализация. Запускается 1 раз на старте плагина
        /// </summary>
        [STAThread]
        public void Init(UIApplication uiapp)
        {
            // Esc posts to this handle, so Init must run before Esc; until then the handle is
            // IntPtr.Zero.
            _handle = uiapp.MainWindowHandle;
        }
        /// <summary>
        /// Отправляет сигнал Esc в Revit
        /// </summary>
        public void Esc()
        {
            // Posted to the main window's queue and returns without waiting for Revit to handle
            // it.
            PostMessage(_handle, WmKeydown, VkF5, 0);
        }
        /// <summary>
        /// Нажимает клавишу серез KeyEvent
        /// </summary>
        public void EscFromKeyBoard()
        {
            // Unlike Esc, this goes through the system input stream, so it reaches whichever
            // window has focus.
            PushAndReleaseButtonFromKeybord(0x1B);
        }
        /// <summary>
        /// Нажимает и отпускает клавишу
        /// </summary>
        /// <param name="code"></param>
        private void PushAndReleaseButtonFromKeybord(byte code)
        {
            Push(code);          
            // A short pause between press and release so the host sees the key held, not one event
            // pair.
            Thread.Sleep(10);
            Release(code);
        }
        /// <summary>
        /// Отжать клавишу
        /// </summary>
        /// <param name="code"></param>
        private void Release(byte code)
        {
            keybd_event(code, 0x00, KEYEVENTF_KEYUP, 0x00);
        }
        /// <summary>
        /// Нажать клавишу
        /// </summary>
        /// <param name="code"></param>
        private void Push(byte code)
        {
            keybd_event(code, 0x00, 0x0000, 0x00);
        }
        /// <summary>
        /// Нажать Shift
        /// </summary>
        public void PushShift()
        {
            // Shift stays held until ReleaseShift is called; each PushShift needs a matching
            // release.
            Push(0xA0);
        }
        /// <summary>
        /// Отжать Shift
        /// </summary>
        public void ReleaseShift()
        {
            Release(0xA0);
        }
        /// <summary>
        /// Отправить строку
        /// </summary>
        /// <param name="text"></param>
        public void SendString(string text)
        {
            // Each ASCII character is mapped to its key code for the current layout, one press and
            // release per character (with Shift when needed); empty text sends nothing.
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            for (int i = 0; i < bytes.Length; i++)
            {
                short vk = VkKeyScan((char)bytes[i]);
                if (vk == -1) continue;
                byte letter = (byte)(vk & 0xFF);
                bool shift = (vk & 0x100) != 0;
                if (shift) Push((byte)VK_LSHIFT);
                keybd_event(letter, 0x00, 0x0000, 0x00);
                keybd_event(letter, 0x00, 0x0002, 0x00);
                if (shift) Release((byte)VK_LSHIFT);
            }
        }
    }
}
