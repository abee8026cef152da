/*
 * Computes a screen position for a window placed just below the Revit ribbon near the main
 * window's left edge, scaled by the display's scale factor. GetLocationPoint reads the main
 * window's top-left, picks a scale from the screen holding that window, offsets past the ribbon
 * and divides by the scale. If that point falls inside any open view's rectangle, it falls back to
 * the scaled main-window corner instead. ShowTestWindow opens a modal form at the result.
 */
using System;
using System.Drawing;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using Autodesk.Windows;
using EnvironmentTextBox;
using Screen = System.Windows.Forms.Screen;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace WindowLocationProviderNS
{
	public static class WindowLocationProvider
	{
		/// <summary>
		/// Offsets in unscaled units: horizontal from the main window's left edge, and vertical
		/// added below the ribbon height.
		/// </summary>
		private static int _windowX = 20;
		private static int _windowY = 56;

		public static Point GetLocationPoint(UIApplication uiapp)
		{
			var mainwindowpoint = GetMainWindowLocation(uiapp);

			double scaledpi = GetScalePi(mainwindowpoint, uiapp);
			Point scaledmainwindowpoint = ResizePoint(mainwindowpoint, scaledpi);

			// Ribbon height plus the vertical offset, multiplied by the scale. With scale 1.5 and
			// ribbon 100 this gives (100 + 56) × 1.5 = 234.
			double raribonsize = GetToolTabsHeight() + _windowY;
			raribonsize = raribonsize * scaledpi;

			// The offsets are multiplied by the scale and the whole point is then divided by it.
			// With the main window at (0,0) and scale 1.5, (30,234) becomes (20,156).
			Point scaledPoint = ResizePoint(
				new Point(
					mainwindowpoint.X + (int)(_windowX * scaledpi),
					mainwindowpoint.Y + (int)(raribonsize)
				),
				scaledpi
			);

			// True means the candidate overlaps an open view, so the main-window corner is
			// returned instead.
			if (!(CheckPointInWindow(uiapp, scaledPoint, scaledpi)))
			{
				return scaledPoint;
			}
			return scaledmainwindowpoint;
		}

		//вычисление масштабирования
		private static double GetScalePi(Point revitMainWindowPoint, UIApplication uiapp)
		{
			Screen screen = GetScreenObject(uiapp);
			Rectangle rect = screen.Bounds;
			rect.Inflate(15, 15);    //увеличение прямоугольника экрана, чтобы не учитывать небольшое смещение из-за его размеров от разрешения экрана
			// A main-window corner outside the 15-pixel-padded screen bounds selects GetAngScale;
			// otherwise GetScale is used.
			if (!IsPointInScreenBounds(rect, revitMainWindowPoint))
			{
				return screen.GetAngScale();
			}
			else
			{
				return screen.GetScale();
			}
		}
		
		//получение объекта Screen в зависимости от версии Revit
		private static Screen GetScreenObject(UIApplication uiapp)
		{
			// The version string must equal "2018" exactly. That version looks up the first
			// process named "Revit" rather than using MainWindowHandle.
			if (uiapp.Application.VersionNumber.Equals("2018"))
			{
				return GetLegacyScreen();
			}
			else
			{
				return GetModernScreen(uiapp);
			}
		}
		private static Screen GetModernScreen(UIApplication uiapp)
		{
			return Screen.FromHandle(uiapp.MainWindowHandle);
		}

		private static Screen GetLegacyScreen()
		{
			var ms = System.Diagnostics.Process.GetProcessesByName("Revit")[0];
			return Screen.FromHandle(ms.MainWindowHandle);
		}

		//отмасштабированая точка
		private static Point ResizePoint(Point point, double scale)
		{
			// Divides each coordinate by the scale and truncates toward zero. Scale 1.25 turns
			// (101,50) into (80,40).
			return new Point((int)(point.X / scale), (int)(point.Y / scale));
		}

		//пересечение с другими окнами
		private static bool CheckPointInWindow(UIApplication uiapp, Point scaledPoint, double scale)
		{
			// Each view rectangle is divided by the scale to match the candidate point's units.
			foreach (var else_window in (uiapp.ActiveUIDocument.GetOpenUIViews().Select(window => window.GetWindowRectangle())))
			{
				Rectangle scaledWindow = new Rectangle()
				{
					X = (int)(else_window.Left / scale),
					Y = (int)(else_window.Top / scale),
					Width = (int)((else_window.Right - else_window.Left) / scale),
					Height = (int)((else_window.Bottom - else_window.Top) / scale),
				};
				// Inflate grows each side by 30 × scale, so the total width and height gain twice
				// that.
				scaledWindow.Inflate((int)(30 * scale), (int)(30 * scale));
				if (scaledWindow.Contains(scaledPoint))
				{
					return true;
				}
			}
			// Also reached when no views are open.
			return false;
		}

		private static double GetToolTabsHeight()
		{
			return ComponentManager.Ribbon.ActiveTab.RibbonControl.ActualHeight;
		}

		private static Point GetMainWindowLocation(UIApplication uiapp)
		{
			var coords = uiapp.MainWindowExtents;
			double y = coords.Top;
			return new Point(coords.Left, (int)y);
		}

		//содержит ли прямоульник экрана точку
		private static bool IsPointInScreenBounds(Rectangle bounds, Point point)
		{
			return bounds.Contains(point);
		}


		public static void ShowTestWindow(UIApplication uiapp)
		{
			// A Manual start position makes the form honour the Left and Top set below.
			Form form = new Form
			{
				StartPosition = FormStartPosition.Manual
			};
			var output = GetLocationPoint(uiapp);
			form.Left = output.X;
			form.Top = output.Y;
			// ShowDialog blocks until the form is closed.
			form.ShowDialog();
		}
	}
}
