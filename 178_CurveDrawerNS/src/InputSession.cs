using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The low-level keyboard hook of one tool: while attached and enabled, a press of one of its keys
/// (Tab, Delete or the arrows) calls its handlers. Keys pass on to the host untouched.
/// </summary>
internal sealed class InputSession
{
    private const int WH_KEYBOARD_LL = 13;
    private const int WM_KEYDOWN = 0x0100;

    private delegate IntPtr HookProcedure(int code, IntPtr wParam, IntPtr lParam);

    private static readonly Dictionary<int, ArrowKey> VirtualKeys = new Dictionary<int, ArrowKey>
    {
        { 0x09, ArrowKey.Tab },
        { 0x2E, ArrowKey.Delete },
        { 0x25, ArrowKey.Left },
        { 0x26, ArrowKey.Up },
        { 0x27, ArrowKey.Right },
        { 0x28, ArrowKey.Down },
    };

    private readonly IList<ArrowKey> _keys;
    private readonly long _windowHandle;
    private HookProcedure _procedure;
    private IntPtr _hook = IntPtr.Zero;
    private bool _attached;
    private bool _enabled = true;
    private Action _pressed;
    private readonly List<ArrowKey> _pressedKeys = new List<ArrowKey>();

    public InputSession(IList<ArrowKey> keys, long windowHandle)
    {
        _keys = keys;
        _windowHandle = windowHandle;
    }

    /// <summary>
    /// Installs the hook (once).
    /// </summary>
    public void Begin()
    {
        if (_hook != IntPtr.Zero) return;
        _procedure = OnHook;
        _hook = SetWindowsHookEx(WH_KEYBOARD_LL, _procedure, IntPtr.Zero, 0);
    }

    /// <summary>
    /// Removes the hook; the handlers stay.
    /// </summary>
    public void End()
    {
        _attached = false;
        if (_hook == IntPtr.Zero) return;
        UnhookWindowsHookEx(_hook);
        _hook = IntPtr.Zero;
    }

    public void Attach(Action handler) => _pressed += handler;

    public void Detach(Action handler) => _pressed -= handler;

    /// <summary>
    /// Starts calling the handlers for the session's keys.
    /// </summary>
    public void Attach() => _attached = true;

    public void Detach() => _attached = false;

    /// <summary>
    /// The key of the last press that called the handlers (empty before any).
    /// </summary>
    public IList<ArrowKey> GetPressedKeys() => _pressedKeys;

    /// <summary>
    /// False suspends the session (while a text box takes input), true resumes it.
    /// </summary>
    public void SetEnabled(bool enabled) => _enabled = enabled;

    /// <summary>
    /// The hook's callback; also what the host calls for every key event.
    /// </summary>
    internal IntPtr OnHook(int code, IntPtr wParam, IntPtr lParam)
    {
        if (code >= 0 && _attached && _enabled && (int)wParam == WM_KEYDOWN
            && VirtualKeys.TryGetValue(Marshal.ReadInt32(lParam), out var key) && _keys.Contains(key))
        {
            _pressedKeys.Clear();
            _pressedKeys.Add(key);
            _pressed?.Invoke();
        }
        return CallNextHookEx(_hook, code, wParam, lParam);
    }

    [DllImport("User32.dll", EntryPoint = "SetWindowsHookExW")]
    private static extern IntPtr SetWindowsHookEx(int hookId, HookProcedure procedure, IntPtr module, uint threadId);

    [DllImport("User32.dll")]
    private static extern bool UnhookWindowsHookEx(IntPtr hook);

    [DllImport("User32.dll")]
    private static extern IntPtr CallNextHookEx(IntPtr hook, int code, IntPtr wParam, IntPtr lParam);
}
