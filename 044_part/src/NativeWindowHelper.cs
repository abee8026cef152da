/*
 * Wraps a few user32 calls and WPF helpers used around the Revit main window: placing and
 * parenting dialogs, finding the WPF Window behind Revit's main handle, converting GDI bitmaps for
 * WPF, sending mouse clicks at the cursor, briefly bringing Revit forward, moving or reading the
 * cursor, and checking whether a window of a given type is open. The members share no state, and
 * each click helper sends a press and a release in one mouse_event call.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using static NordeZa.InterfaceTools.WindowTools;
using Autodesk.Revit.UI;
internal static class NativeWindowHelper
{
	[DllImport("user32.dll", EntryPoint = "mouse_event", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
	private static extern void MouseEvent(uint flags, uint x, uint y, uint data, uint extraInfo);
	[DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
	private static extern nint GetForegroundWindow();
	[DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
	private static extern bool SetForegroundWindow(nint handle);
	[DllImport("user32.dll", EntryPoint = "SetCursorPos")]
	public static extern bool SetCursorPos(int x, int y);
	[DllImport("user32.dll", EntryPoint = "GetCursorPos")]
	public static extern bool GetCursorPos(out System.Drawing.Point point);
	public static void PositionWindow(UIApplication application, Window window)
	{
		WindowProvider.SetRevitAsFather(window, application);
		System.Drawing.Point location = WindowProvider.GetLocationPoint(application);
		// WPF honors Top and Left only when the startup location is Manual; otherwise it
		// repositions the window when it is shown.
		window.WindowStartupLocation = WindowStartupLocation.Manual;
		window.Top = location.Y;
		window.Left = location.X;
	}
	public static Window GetRevitMainWindow(UIApplication application)
	{
		Visual rootVisual = null;
		try
		{
			HwndSource source = HwndSource.FromHwnd(application.MainWindowHandle);
			rootVisual = source != null ? source.RootVisual : null;
		}
		catch
		{
			rootVisual = null;
		}
		// The result is null when the handle has no WPF HwndSource, when its root visual is not a
		// Window, or when the lookup throws.
		Window window = rootVisual as Window;
		return window;
	}
	public static BitmapImage ToBitmapImage(this System.Drawing.Bitmap bitmap)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
			stream.Position = 0L;
			BitmapImage image = new BitmapImage();
			image.BeginInit();
			image.StreamSource = stream;
			// OnLoad decodes the whole stream inside EndInit, so the image stays usable after the
			// using block disposes the stream; Freeze then lets other threads read it.
			image.CacheOption = BitmapCacheOption.OnLoad;
			image.EndInit();
			image.Freeze();
			return image;
		}
	}
	public static void ClickLeftButton()
	{
		// Flags 6 combine the left-down and left-up bits, giving a full click at the current
		// cursor position; the middle and right helpers use 96 and 24 in the same way.
		MouseEvent(6u, (uint)System.Windows.Forms.Cursor.Position.X, (uint)System.Windows.Forms.Cursor.Position.Y, 0u, 0u);
	}
	public static void ClickMiddleButton()
	{
		MouseEvent(96u, (uint)System.Windows.Forms.Cursor.Position.X, (uint)System.Windows.Forms.Cursor.Position.Y, 0u, 0u);
	}
	public static void ClickRightButton()
	{
		MouseEvent(24u, (uint)System.Windows.Forms.Cursor.Position.X, (uint)System.Windows.Forms.Cursor.Position.Y, 0u, 0u);
	}
	public static void RestoreRevitForeground()
	{
		nint revitWindow = Autodesk.Windows.ComponentManager.ApplicationWindow;
		nint foregroundWindow = GetForegroundWindow();
		// Revit is activated and then the previously active window is brought back, so nothing
		// happens when Revit already holds the foreground.
		if (foregroundWindow != revitWindow)
		{
			SetForegroundWindow(revitWindow);
			SetForegroundWindow(foregroundWindow);
		}
	}
	public static void MoveCursor(int x, int y)
	{
		SetCursorPos(x, y);
	}
	public static System.Drawing.Point GetCursorLocation()
	{
		GetCursorPos(out System.Drawing.Point point);
		return point;
	}
	public static bool WindowExists<T>(string windowName) where T : Window
	{
		if (string.IsNullOrEmpty(windowName))
		{
			// A null or empty name matches any open window of type T; otherwise Name must equal
			// windowName exactly, case included.
			return System.Windows.Application.Current.Windows.OfType<T>().Any();
		}
		return System.Windows.Application.Current.Windows.OfType<T>().Any((T window) => window.Name.Equals(windowName));
	}
}
