/*
 * Posts a WM_KEYDOWN message carrying the key code in VkF5 to Revit's main window, and can bring
 * that window to the foreground. Esc targets every running process named Revit, and
 * CancelSelection targets the window that ComponentManager reports. PostMessage queues the message
 * and returns without waiting for Revit to handle it.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Autodesk.Windows;

namespace VALRARO.Common
{
    public static class PressKey
    {        
        //自定义键盘输入，按下Esc键
        [DllImport("USER32.DLL", EntryPoint = "PostMessage")]
        public static extern bool PostMessage(System.IntPtr hWnd, uint msg, uint wParam, uint lParam);
        private const uint WmKeydown = 0x0100;
        private const int VkF5 = 0x1B;
        public enum KEYBOARD_MSG : uint
        {
            WM_KEYDOWN = 0x0100,
            WM_KEYUP = 0x0101
        }        

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern bool SetForegroundWindow(System.IntPtr hWnd);
        
        [STAThread]
        public static void Esc()
        {
            // 获取Revit主窗口句柄
            Process[] revitProcessArray = Process.GetProcessesByName("Revit");

            // GetProcessesByName returns an empty array when no Revit is running, so nothing is
            // posted; with several Revit instances each one receives the key.
            foreach (Process revitProcess in revitProcessArray)
            {
                IntPtr mainWindowHandle = revitProcess.MainWindowHandle;

                // 发送Esc键（使用PostMessage数字键码）
                PostMessage(mainWindowHandle, WmKeydown, VkF5, 0); // 按下（KEYDOWN）
            }
        }

        public static void CancelSelection()
        {
            PostMessage(ComponentManager.ApplicationWindow, WmKeydown, VkF5, 0);
        }

        public static void SetFocusToRevit()
        {            
            IntPtr mainWindowHandle = ComponentManager.ApplicationWindow;
            SetForegroundWindow(mainWindowHandle);
        }
    }
}
