/*
 * Win32 helpers around Revit's main window: cancelling a selection with a posted key, bringing the
 * window to the front, and choosing a DPI scale for a screen point.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Windows;

namespace ML.NewPickObjectAndOptionsBar.Handlers
{
	public static class WindowHandlers
	{
		public static void CancelSelection()
		{
			// Posts a key-down of virtual key 27 (Escape) to Revit's main window; PostMessage
			// returns without waiting for it to be handled.
			PressKey.PostMessage(ComponentManager.ApplicationWindow, (uint) PressKey.KEYBOARD_MSG.WM_KEYDOWN, 27, 0);
		}

		public static void SetFocusToRevit()
		{
			IntPtr revitHandle = ComponentManager.ApplicationWindow;
			PressKey.SetForegroundWindow(revitHandle);
		}

		public static double GetScale(Point point, UIApplication uiapp)
		{
			Screen screen = GetScreen(uiapp);

			Rectangle r = screen.Bounds;
			r.Inflate(15, 15);
			// The main window's screen bounds, grown by 15 pixels on each side, decide the scale.
			// For example, bounds 0,0 to 1920,1080 become -15,-15 to 1950,1110; a point inside
			// gets the effective scale, otherwise the angular one.
			double scale = PointInrect(r, point) ? screen.GetScale() : screen.GetAngScale();
			return scale;
		}

		private static Screen GetScreen(UIApplication uiapp)
		{
			Screen screen = GetMainWindowScreen(uiapp);
			return screen;
		}

		private static Screen GetMainWindowScreen(UIApplication uiapp)
		{
			try
			{
				return Screen.FromHandle(GetMainWindowHandle(uiapp));
			}
			catch (Exception)
			{
				// Fallback when the handle lookup throws: the screen of the first process named
				// Revit.
				Process[] processRunning = Process.GetProcessesByName("Revit");
				return Screen.FromHandle(processRunning[0].MainWindowHandle);
			}
		}

		public static Point ScalePoint(Point newPoint, double scale)
		{
			// Divides and truncates toward zero; for example, (300, 151) at scale 1.5 gives (200,
			// 100).
			var result = new Point((int) (newPoint.X / scale), (int) (newPoint.Y / scale));
			return result;
		}

		public static IntPtr GetMainWindowHandle(UIApplication uiapp)
		{
			IntPtr result;
			result = uiapp.MainWindowHandle;
			return result;
		}
		private static bool PointInrect(Rectangle r, Point p)
		{
			var result = r.Contains(p);
			return result;
		}
	}
}
