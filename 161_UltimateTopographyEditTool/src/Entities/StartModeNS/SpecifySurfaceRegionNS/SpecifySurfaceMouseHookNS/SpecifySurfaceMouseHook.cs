using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceMouseHookNS
{
    /// <summary>
    /// A low-level mouse hook that keeps the screen point where the left button was last released
    /// while the host window is in front.
    /// </summary>
    internal class SpecifySurfaceMouseHook : ISpecifySurfaceMouseHook
    {
        private const int WH_MOUSE_LL = 14;
        private const int WM_LBUTTONUP = 0x0202;

        private IntPtr _window = IntPtr.Zero;
        private IntPtr _hook = IntPtr.Zero;
        private HookProcedure _procedure;
        private Point _dropPoint = Point.Empty;

        private delegate IntPtr HookProcedure(int code, IntPtr wParam, IntPtr lParam);

        public void Register(UIApplication uiapp)
        {
            Unregister();
            _window = uiapp.MainWindowHandle;
            _dropPoint = Point.Empty;
            _procedure = OnMouse;
            _hook = SetWindowsHookEx(WH_MOUSE_LL, _procedure, GetModuleHandle(null), 0);
        }

        public void Unregister()
        {
            if (_hook != IntPtr.Zero)
                UnhookWindowsHookEx(_hook);
            _hook = IntPtr.Zero;
        }

        public Point GetDropPoint() => _dropPoint;

        internal void HandleMouse(int message, Point position)
        {
            if (message == WM_LBUTTONUP)
                _dropPoint = position;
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
