using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Autodesk.Revit.UI;
using TreeAreaOutline.Handlers.ApplicationHandlers;
using TreeAreaOutline.Settings;

namespace TreeAreaOutline.Utilities
{
    /// <summary>
    /// Watches the mouse while the pick loop runs (a low-level mouse hook): it keeps whether the left
    /// button is pushed and the corners of the last drag, and turns a drag started during a point
    /// pick into a rectangle pick (the point pick is ended with Escape and the multi-clicker holds
    /// the button for the rectangle).
    /// </summary>
    public class HookOrganiser
    {
        private const int WH_MOUSE_LL = 14;
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;

        private delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

        [DllImport("User32.dll", EntryPoint = "SetWindowsHookExW")]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc proc, IntPtr module, uint threadId);

        [DllImport("User32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hook);

        [DllImport("User32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hook, int code, IntPtr wParam, IntPtr lParam);

        private readonly ClickSimulator clickSimulator;
        private readonly PressKeyEntity pressKeyEntity;
        private readonly HookProc hookProc;
        private UIApplication uiApplication;
        private IntPtr hook = IntPtr.Zero;
        private bool isLeftButtonPush;
        private Point firstPoint;
        private Point secondPoint;

        public HookOrganiser(ClickSimulator clickSimulator, PressKeyEntity pressKeyEntity)
        {
            this.clickSimulator = clickSimulator;
            this.pressKeyEntity = pressKeyEntity;
            this.hookProc = this.MouseHook;
        }

        public void Init(UIApplication uiapp)
        {
            uiApplication = uiapp;
        }

        public void Register()
        {
            if (hook == IntPtr.Zero)
            {
                hook = SetWindowsHookEx(WH_MOUSE_LL, hookProc, IntPtr.Zero, 0);
            }
        }

        public void Unregister()
        {
            if (hook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(hook);
                hook = IntPtr.Zero;
            }
        }

        public void SetLeftButtonPush(bool isPushed)
        {
            isLeftButtonPush = isPushed;
        }

        /// <summary>
        /// The screen points where the last drag began and ended.
        /// </summary>
        public (Point, Point) GetRectanglePoints()
        {
            return (firstPoint, secondPoint);
        }

        private IntPtr MouseHook(int code, IntPtr wParam, IntPtr lParam)
        {
            if (code >= 0)
            {
                var point = new Point(Marshal.ReadInt32(lParam), Marshal.ReadInt32(lParam, 4));
                switch ((int)wParam)
                {
                    case WM_LBUTTONDOWN:
                        isLeftButtonPush = true;
                        firstPoint = point;
                        break;
                    case WM_LBUTTONUP:
                        isLeftButtonPush = false;
                        secondPoint = point;
                        clickSimulator.StopMultiClicker();
                        break;
                    case WM_MOUSEMOVE:
                        var dragSize = System.Windows.Forms.SystemInformation.DragSize;
                        if (isLeftButtonPush
                            && GlobalSettings.SelectionMode == SelectionMode.PickObject
                            && GlobalSettings.PostAction != PostAction.StartRectangleSelection
                            && (Math.Abs(point.X - firstPoint.X) > dragSize.Width || Math.Abs(point.Y - firstPoint.Y) > dragSize.Height))
                        {
                            GlobalSettings.PostAction = PostAction.StartRectangleSelection;
                            pressKeyEntity.PressEscape(uiApplication.MainWindowHandle);
                            clickSimulator.StartMultiClicker();
                        }

                        break;
                }
            }

            return CallNextHookEx(hook, code, wParam, lParam);
        }
    }
}
