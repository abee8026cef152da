using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsMouseHookNS
{
    /// <summary>
    /// A low-level mouse hook (installed by Register, removed by Unregister) that reports, while
    /// active and while the registered window is in front: moves with the left button up (Move),
    /// the left button going down (Pushed), drags (MoveRectangle), the button released after a drag
    /// (PushedRectangle) and the button held without moving (MouseLongPressedInOnePosition).
    /// </summary>
    internal class TemporaryPointsMouseHook : ITemporaryPointsMouseHook
    {
        private const int WH_MOUSE_LL = 14;
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;
        private const int LongPressMilliseconds = 1000;

        private IntPtr _window = IntPtr.Zero;
        private IntPtr _hook = IntPtr.Zero;
        private HookProcedure _procedure;
        private bool _isActive;
        private Point? _pushPosition;
        private Timer _longPressTimer;

        private delegate IntPtr HookProcedure(int code, IntPtr wParam, IntPtr lParam);

        public event Action<Point?> Move;
        public event Action<Point?, Point?> MoveRectangle;
        public event Action MouseLongPressedInOnePosition;
        public event Action<Point?> Pushed;
        public event Action<Point?, Point?> PushedRectangle;

        public void Register(nint uiapp)
        {
            Unregister();
            _window = uiapp;
            _procedure = OnMouse;
            _hook = SetWindowsHookEx(WH_MOUSE_LL, _procedure, GetModuleHandle(null), 0);
        }

        public void Unregister()
        {
            if (_hook != IntPtr.Zero)
                UnhookWindowsHookEx(_hook);
            _hook = IntPtr.Zero;
            Deactivate();
        }

        public void Activate() => _isActive = true;

        public void Deactivate()
        {
            _isActive = false;
            _pushPosition = null;
            StopLongPress();
        }

        /// <summary>
        /// One mouse message at a screen position. A drag is a move to another position while the
        /// left button is down; it ends the wait for a long press.
        /// </summary>
        internal void HandleMouse(int message, Point position)
        {
            if (!_isActive) return;
            switch (message)
            {
                case WM_LBUTTONDOWN:
                    _pushPosition = position;
                    Pushed?.Invoke(position);
                    StopLongPress();
                    _longPressTimer = new Timer(_ => OnLongPress(position), null, LongPressMilliseconds, Timeout.Infinite);
                    break;
                case WM_MOUSEMOVE when _pushPosition == null:
                    Move?.Invoke(position);
                    break;
                case WM_MOUSEMOVE when position != _pushPosition.Value:
                    StopLongPress();
                    MoveRectangle?.Invoke(_pushPosition, position);
                    break;
                case WM_LBUTTONUP:
                    StopLongPress();
                    if (_pushPosition != null && position != _pushPosition.Value)
                        PushedRectangle?.Invoke(_pushPosition, position);
                    _pushPosition = null;
                    break;
            }
        }

        private void OnLongPress(Point position)
        {
            StopLongPress();
            if (_isActive && _pushPosition == position)
                MouseLongPressedInOnePosition?.Invoke();
        }

        private void StopLongPress()
        {
            _longPressTimer?.Dispose();
            _longPressTimer = null;
        }

        private IntPtr OnMouse(int code, IntPtr wParam, IntPtr lParam)
        {
            // The message's point (MSLLHOOKSTRUCT.pt) is the first two ints of lParam.
            if (code >= 0 && GetForegroundWindow() == _window)
                HandleMouse(wParam.ToInt32(), new Point(Marshal.ReadInt32(lParam), Marshal.ReadInt32(lParam, 4)));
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

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr GetModuleHandle(string moduleName);
    }
}
