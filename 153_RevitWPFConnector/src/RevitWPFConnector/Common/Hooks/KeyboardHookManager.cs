using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace RevitWPFConnector.Common.Hooks
{
    /// <summary>
    /// Hands the Tab key to an action while one of the registered windows is in front: a keyboard hook on this thread,
    /// installed by Register and removed by Unregister; the Tab it hands on goes no further.
    /// </summary>
    public class KeyboardHookManager
    {
        private const int WH_KEYBOARD = 2;

        private const int VK_TAB = 0x09;

        private Action _tabAction;

        private List<IntPtr> _windows = new List<IntPtr>();

        private IntPtr _hook = IntPtr.Zero;

        private HookProcedure _procedure;

        private delegate IntPtr HookProcedure(int code, IntPtr wParam, IntPtr lParam);

        public void SetTabAction(Action tabAction)
        {
            _tabAction = tabAction;
        }

        public void Register(List<IntPtr> windows)
        {
            Unregister();
            _windows = windows?.ToList() ?? new List<IntPtr>();
            _procedure = OnKey;
#pragma warning disable CS0618
            _hook = SetWindowsHookEx(WH_KEYBOARD, _procedure, IntPtr.Zero, (uint)AppDomain.GetCurrentThreadId());
#pragma warning restore CS0618
        }

        public void Unregister()
        {
            if (_hook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(_hook);
            }

            _hook = IntPtr.Zero;
        }

        /// <summary>
        /// A key-down of Tab (bit 31 of lParam clear) while a registered window is in front runs the action.
        /// </summary>
        internal bool HandleKey(int virtualKey, bool isKeyDown, IntPtr foregroundWindow)
        {
            if (virtualKey != VK_TAB || !isKeyDown || !_windows.Contains(foregroundWindow))
            {
                return false;
            }

            _tabAction?.Invoke();
            return true;
        }

        private IntPtr OnKey(int code, IntPtr wParam, IntPtr lParam)
        {
            if (code >= 0 && HandleKey(wParam.ToInt32(), (lParam.ToInt64() & 0x80000000) == 0, GetForegroundWindow()))
            {
                return (IntPtr)1;
            }

            return CallNextHookEx(_hook, code, wParam, lParam);
        }

        [DllImport("User32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hook, int code, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("User32.dll", EntryPoint = "SetWindowsHookExW")]
        private static extern IntPtr SetWindowsHookEx(int hookId, HookProcedure procedure, IntPtr module, uint threadId);

        [DllImport("User32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hook);
    }
}
