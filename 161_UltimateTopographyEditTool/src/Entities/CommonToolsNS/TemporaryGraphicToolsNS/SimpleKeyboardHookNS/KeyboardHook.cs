using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.SimpleKeyboardHookNS
{
    /// <summary>
    /// A keyboard hook on this thread (installed by Register, removed by Unregister) that raises
    /// ButtonPressedAndReleased when one of its buttons is released after being pressed, while it
    /// is active and the given window is in front.
    /// </summary>
    internal class KeyboardHook
    {
        private const int WH_KEYBOARD = 2;

        private readonly HashSet<KeyboardHookButtons> _buttons;
        private readonly IntPtr _window;
        private readonly HashSet<KeyboardHookButtons> _pressed = new HashSet<KeyboardHookButtons>();
        private IntPtr _hook = IntPtr.Zero;
        private HookProcedure _procedure;
        private bool _isActive;

        private delegate IntPtr HookProcedure(int code, IntPtr wParam, IntPtr lParam);

        public KeyboardHook(IList<KeyboardHookButtons> buttons, long windowHandle)
        {
            _buttons = new HashSet<KeyboardHookButtons>(buttons);
            _window = new IntPtr(windowHandle);
        }

        public event Action ButtonPressedAndReleased;

        public void Register()
        {
            Unregister();
            _procedure = OnKey;
#pragma warning disable CS0618
            _hook = SetWindowsHookEx(WH_KEYBOARD, _procedure, IntPtr.Zero, (uint)AppDomain.GetCurrentThreadId());
#pragma warning restore CS0618
        }

        public void Unregister()
        {
            if (_hook != IntPtr.Zero)
                UnhookWindowsHookEx(_hook);
            _hook = IntPtr.Zero;
            _pressed.Clear();
        }

        public void Activate() => _isActive = true;

        public void Disactivate()
        {
            _isActive = false;
            _pressed.Clear();
        }

        /// <summary>
        /// A key-down of a watched button marks it pressed; its key-up raises the event. Keys are
        /// ignored while inactive or while another window is in front.
        /// </summary>
        internal bool HandleKey(int virtualKey, bool isKeyUp, IntPtr foregroundWindow)
        {
            var button = (KeyboardHookButtons)virtualKey;
            if (!_isActive || foregroundWindow != _window || !_buttons.Contains(button))
                return false;
            if (!isKeyUp)
            {
                _pressed.Add(button);
                return false;
            }
            if (!_pressed.Remove(button))
                return false;
            ButtonPressedAndReleased?.Invoke();
            return true;
        }

        private IntPtr OnKey(int code, IntPtr wParam, IntPtr lParam)
        {
            // Bit 31 of lParam is the transition state: set on key-up.
            if (code >= 0)
                HandleKey(wParam.ToInt32(), (lParam.ToInt64() & 0x80000000) != 0, GetForegroundWindow());
            return CallNextHookEx(_hook, code, wParam, lParam);
        }

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProcedure procedure, IntPtr module, uint threadId);

        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hook);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hook, int code, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();
    }
}
