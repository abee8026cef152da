using System.Runtime.InteropServices;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Sends window messages and keyboard input through the Win32 API.
/// </summary>
internal sealed class KeyboardMessageSender : IToolController
{
    /// <summary>
    /// Win32 message posting, target window held in the static handle.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern bool PostMessage(nint hWnd, uint Msg, int wParam, int lParam);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

    public KeyboardMessageSender()
    {

    }

    /// <summary>
    /// Shared by all instances; starts as the zero handle.
    /// </summary>
    private static nint _wnd = nint.Zero;
}
