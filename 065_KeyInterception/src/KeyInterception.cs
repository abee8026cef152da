using AutoHotkey.Interop;
using System;
using System.Diagnostics;
using KeyInterception;

namespace KeyInterception
{
    public class KeyInterception
    {
        static KeyInterception Instance = null;
        bool isEnabled = false;
        private KeyInterception()
        {
            isEnabled = false;
        }

        public static KeyInterception GetInstance()
        {
            if (Instance == null)
            {
                Instance = new KeyInterception();
            }
            return Instance;
        }

        public void Init()
        {
            string path = "hotkeys/" + GetHandle().ToString("X").ToLower();
            string command = "#Include hotkeys/Config" + path + ".ahk";
            AutoHotkeyEngine.Instance.LoadScript(command);
            isEnabled = true;
        }

        IntPtr GetHandle()
        {
            return Process.GetCurrentProcess().MainWindowHandle;
        }
        public void Enable()
        {
            if (isEnabled)
            {
                return;
            }
            string command = "#Include hotkeys/Enable.ahk";
            AutoHotkeyEngine.Instance.LoadScript(command);
            isEnabled = true;
        }

        public void Disable()
        {
            if (!isEnabled)
            {
                return;
            }
            string command = "#Include hotkeys/Disable" + ".ahk";
            AutoHotkeyEngine.Instance.LoadScript(command);
            isEnabled = false;
        }
    }
}
