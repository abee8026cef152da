using System;
using System.Runtime.InteropServices;
using ML.NewPickObjectAndOptionsBar.MLSelection;

namespace ML.NewPickObjectAndOptionsBar.MultipleLinesSelection
{
    /// <summary>
    /// While a chain is picked, the Tab key moves the chain collector on to its next variant of the
    /// chain under the cursor (RevitChainElementsCollector.CalculateNextLevel), as Tab cycles the
    /// host's own chain selection.
    /// </summary>
    public class KeyboardHookManager
    {
        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYDOWN = 0x0100;
        private const int VK_TAB = 0x09;

        private readonly RevitChainElementsCollector _chainElementsCollector;
        private readonly LowLevelKeyboardProc _procedure;
        private IntPtr _hook = IntPtr.Zero;

        private delegate IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);

        public KeyboardHookManager(RevitChainElementsCollector chainElementsCollector)
        {
            _chainElementsCollector = chainElementsCollector;
            // Kept in a field so that the delegate handed to the system lives as long as the hook.
            _procedure = KeyboardCallback;
        }

        public void Register()
        {
            if (_hook != IntPtr.Zero)
                return;
            _hook = SetWindowsHookEx(WH_KEYBOARD_LL, _procedure, Marshal.GetHINSTANCE(typeof(KeyboardHookManager).Module), 0);
        }

        public void Unregister()
        {
            if (_hook == IntPtr.Zero)
                return;
            UnhookWindowsHookEx(_hook);
            _hook = IntPtr.Zero;
        }

        private IntPtr KeyboardCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0 && wParam == (IntPtr)WM_KEYDOWN && Marshal.ReadInt32(lParam) == VK_TAB)
                _chainElementsCollector.CalculateNextLevel();
            return CallNextHookEx(_hook, nCode, wParam, lParam);
        }

        [DllImport("User32.dll", EntryPoint = "SetWindowsHookExW", SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("User32.dll", SetLastError = true)]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("User32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);
    }
}
