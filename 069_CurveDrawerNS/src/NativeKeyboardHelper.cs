/*
 * An IStageController with two user32 imports: PostMessage, which queues a window message, and
 * keybd_event, which synthesises key input. The target window handle starts at zero.
 */
using System;
using System.Runtime.InteropServices;

internal sealed class NativeKeyboardHelper : IStageController
{
	[DllImport("user32.dll", EntryPoint = "PostMessage")]
	private static extern bool PostMessage(nint windowHandle, uint message, int wParam, int lParam);

	[DllImport("user32.dll", EntryPoint = "keybd_event", SetLastError = true)]
	private static extern void KeybdEvent(byte virtualKey, byte scanCode, int flags, int extraInfo);
	private static nint targetWindow = IntPtr.Zero;

}
