using System;
using System.Drawing;
using System.Runtime.InteropServices;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The low-level mouse hook of one drawing session: while started and enabled it reports the
/// cursor's screen point on every move (every n-th move when a step is set), the point of a left
/// click, and a right click as the end of the session. Events pass on to the host untouched.
/// </summary>
internal sealed class SketchSession
{
    private const int WH_MOUSE_LL = 14;
    private const int WM_MOUSEMOVE = 0x0200;
    private const int WM_LBUTTONDOWN = 0x0201;
    private const int WM_RBUTTONDOWN = 0x0204;

    private delegate IntPtr HookProcedure(int code, IntPtr wParam, IntPtr lParam);

    private readonly long _windowHandle;
    private HookProcedure _procedure;
    private IntPtr _hook = IntPtr.Zero;
    private bool _reporting;
    private bool _enabled = true;
    private int _step = 1;
    private int _moves;
    private Action<Point> _pointSelected;
    private Action<Point> _pointChanged;
    private Action _finished;

    /// <summary>
    /// The session belongs to the host window whose handle it is given.
    /// </summary>
    public SketchSession(long windowHandle)
    {
        _windowHandle = windowHandle;
    }

    public void AddPointSelectedHandler(Action<Point> handler) => _pointSelected += handler;

    public void AddPointChangedHandler(Action<Point> handler) => _pointChanged += handler;

    public void AddFinishedHandler(Action handler) => _finished += handler;

    /// <summary>
    /// Installs the hook (once) and starts reporting.
    /// </summary>
    public void Start()
    {
        Install();
        _reporting = true;
    }

    /// <summary>
    /// Stops reporting; the hook stays installed.
    /// </summary>
    public void Pause()
    {
        _reporting = false;
    }

    /// <summary>
    /// Installs the hook and forgets the moves counted so far, without starting to report.
    /// </summary>
    public void Reset()
    {
        Install();
        _moves = 0;
    }

    /// <summary>
    /// Removes the hook; the handlers stay, so Start or Reset can use the session again.
    /// </summary>
    public void Stop()
    {
        _reporting = false;
        if (_hook == IntPtr.Zero) return;
        UnhookWindowsHookEx(_hook);
        _hook = IntPtr.Zero;
    }

    /// <summary>
    /// False suspends the reports (while a text box takes input), true resumes them.
    /// </summary>
    public void SetEnabled(bool enabled)
    {
        _enabled = enabled;
    }

    /// <summary>
    /// Reports only every n-th move (1 or less: every move).
    /// </summary>
    public void SetStep(int step)
    {
        _step = Math.Max(1, step);
    }

    private void Install()
    {
        if (_hook != IntPtr.Zero) return;
        _procedure = OnHook;
        _hook = SetWindowsHookEx(WH_MOUSE_LL, _procedure, IntPtr.Zero, 0);
    }

    /// <summary>
    /// The hook's callback; also what the host calls for every mouse event.
    /// </summary>
    internal IntPtr OnHook(int code, IntPtr wParam, IntPtr lParam)
    {
        if (code >= 0 && _reporting && _enabled)
        {
            var point = new Point(Marshal.ReadInt32(lParam), Marshal.ReadInt32(lParam, 4));
            switch ((int)wParam)
            {
                case WM_MOUSEMOVE:
                    if (++_moves % _step == 0) _pointChanged?.Invoke(point);
                    break;
                case WM_LBUTTONDOWN:
                    _pointSelected?.Invoke(point);
                    break;
                case WM_RBUTTONDOWN:
                    _finished?.Invoke();
                    break;
            }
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
