namespace TestTreeApp.PressKeyNS
{
    using System;
    using System.Runtime.InteropServices;
    using Autodesk.Revit.UI;

    /// <summary>
    /// Watches the mouse while a tag's elbow or head is placed (a low-level mouse hook): it keeps
    /// whether the left button was released since the hook was registered.
    /// </summary>
    public class MouseHookManager
    {
        private const int WH_MOUSE_LL = 14;
        private const int WM_LBUTTONUP = 0x0202;

        private delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

        [DllImport("User32.dll", EntryPoint = "SetWindowsHookExW")]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc proc, IntPtr module, uint threadId);

        [DllImport("User32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hook);

        [DllImport("User32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hook, int code, IntPtr wParam, IntPtr lParam);

        private readonly HookProc hookProc;
        private IntPtr hook = IntPtr.Zero;

        public MouseHookManager()
        {
            this.hookProc = this.MouseHook;
        }

        public bool IsMouseLeftButtonUp { get; private set; }

        public void Register(UIApplication uiapp)
        {
            this.IsMouseLeftButtonUp = false;
            if (this.hook == IntPtr.Zero)
            {
                this.hook = SetWindowsHookEx(WH_MOUSE_LL, this.hookProc, IntPtr.Zero, 0);
            }
        }

        public void Unregister()
        {
            if (this.hook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(this.hook);
                this.hook = IntPtr.Zero;
            }
        }

        private IntPtr MouseHook(int code, IntPtr wParam, IntPtr lParam)
        {
            if (code >= 0 && (int)wParam == WM_LBUTTONUP)
            {
                this.IsMouseLeftButtonUp = true;
            }

            return CallNextHookEx(this.hook, code, wParam, lParam);
        }
    }
}
