using System;
using System.Runtime.InteropServices;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The id of this process, or of the process that owns a window.
/// </summary>
internal sealed class ProcessIdProvider
{
    public uint ask()
    {
        return (uint)System.Diagnostics.Process.GetCurrentProcess().Id;
    }

    public uint ask(long windowHandle)
    {
        GetWindowThreadProcessId(new IntPtr(windowHandle), out uint processId);
        return processId;
    }

    [DllImport("User32.dll")]
    private static extern uint GetWindowThreadProcessId(IntPtr window, out uint processId);
}
