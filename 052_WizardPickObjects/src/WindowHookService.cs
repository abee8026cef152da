using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using WizardPickObjects.MultiPickObject;

/// <summary>
/// Low-level keyboard and mouse hooks for a pick-objects session: Shift and Ctrl pressed during a
/// pick are held back as pending commands, a mouse drag during a pick switches the session to
/// rectangle selection, and the corners of the last drag are kept.
/// </summary>
internal sealed class WindowHookService
{
    private const int KeyboardHook = 13;
    private const int MouseHook = 14;
    private const int LeftButtonDown = 0x0201;
    private const int LeftButtonUp = 0x0202;
    private const double DragDistance = 4;

    private readonly ApplicationHost host;
    private InputState.HookProcedure keyboardProcedure;
    private InputState.HookProcedure mouseProcedure;
    private nint keyboardHook;
    private nint mouseHook;
    private Point dragStart;
    private Point dragEnd;

    /// <summary>
    /// Shift was pressed during the pick.
    /// </summary>
    public bool firstCommandPending;

    /// <summary>
    /// Ctrl was pressed during the pick.
    /// </summary>
    public bool secondCommandPending;

    public WindowHookService(ApplicationHost host)
    {
        this.host = host;
    }

    public (Point, Point) GetSelectionCorners() => (dragStart, dragEnd);

    /// <summary>
    /// Installs the hooks. Where the Windows hook calls are missing the session runs without them,
    /// on the host's own picks alone.
    /// </summary>
    public void InstallHook()
    {
        try
        {
            nint module = InputState.GetModuleHandle(Process.GetCurrentProcess().MainModule.ModuleName);
            keyboardProcedure = KeyboardCallback;
            mouseProcedure = MouseCallback;
            keyboardHook = InputState.SetWindowsHookEx(KeyboardHook, keyboardProcedure, module, 0);
            mouseHook = InputState.SetWindowsHookEx(MouseHook, mouseProcedure, module, 0);
        }
        catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
        {
            keyboardHook = mouseHook = IntPtr.Zero;
        }
    }

    public void RemoveHook()
    {
        if (keyboardHook != IntPtr.Zero)
            InputState.UnhookWindowsHookEx(keyboardHook);
        if (mouseHook != IntPtr.Zero)
            InputState.UnhookWindowsHookEx(mouseHook);
        keyboardHook = mouseHook = IntPtr.Zero;
    }

    private nint KeyboardCallback(int nCode, nint wParam, nint lParam)
    {
        if (nCode >= 0 && wParam == InputState.KeyDownMessage && host.GetPickState() == ActivationMode.SelectObject)
        {
            int key = Marshal.ReadInt32(lParam);
            // 0xA0/0xA1 and 0xA2/0xA3 are the left and right Shift and Ctrl keys.
            if (key == InputState.ShiftKey || key == 0xA0 || key == 0xA1)
                firstCommandPending = true;
            if (key == InputState.ControlKey || key == 0xA2 || key == 0xA3)
                secondCommandPending = true;
        }
        return InputState.CallNextHookEx(keyboardHook, nCode, wParam, lParam);
    }

    private nint MouseCallback(int nCode, nint wParam, nint lParam)
    {
        if (nCode >= 0 && (wParam == LeftButtonDown || wParam == LeftButtonUp))
        {
            var point = new Point(Marshal.ReadInt32(lParam), Marshal.ReadInt32(lParam, 4));
            if (wParam == LeftButtonDown)
            {
                dragStart = dragEnd = point;
            }
            else
            {
                dragEnd = point;
                if (host.GetPickState() == ActivationMode.SelectObject && host.GetPickProcessorOptions()?.UsePickObjectToRectangleSwitch != false && (dragEnd - dragStart).Length > DragDistance)
                {
                    host.SetSelectionMode(PostAction.RectangleSelection);
                    host.Finish();
                }
            }
        }
        return InputState.CallNextHookEx(mouseHook, nCode, wParam, lParam);
    }
}
