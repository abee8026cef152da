/*
 * Computes where to open the tool window: just below the ribbon, near Revit's top-left corner,
 * adjusted for monitor DPI. If that spot falls on an open view, it returns a point 20 pixels in
 * from the scaled corner instead.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using DistanceBetweenPoints.Common.MultilangManagerNS;

namespace DistanceBetweenPoints.Common.LocationProviderNS;

public static class LocationProvider
{
	private static int deltaOffsetX = 20;

	private static int deltaOffsetY = 56;

	public static Point GetLocationPoint(UIApplication uiapp)
	{
		Point newLocationPoint = GetStartPoint(uiapp);
		// Dividing by the scale converts the point to window units. For example, with scale 1.5,
		// corner (0,0) and a ribbon 100 high, the Y offset is (100+56)*1.5 = 234, giving point
		// (30,234), which divides to (20,156).
		double num = FindKoef(newLocationPoint, uiapp);
		Point oldLocationPoint = GetPointWithKoef(newLocationPoint, num);
		double num2 = GetTitleBarHeight(uiapp);
		num2 += deltaOffsetY;
		num2 *= num;
		Point point = new Point(newLocationPoint.X + (int)(deltaOffsetX * num), newLocationPoint.Y + (int)num2);
		point = GetPointWithKoef(point, num);
		if (!IsPointInsideCurrentViews(uiapp, point, num))
		{
			return point;
		}
		return new Point(oldLocationPoint.X + 20, oldLocationPoint.Y + 20);
	}

	private static double FindKoef(Point newLocationPoint, UIApplication uiapp)
	{
		Screen screen = Screen.FromHandle(uiapp.MainWindowHandle);
		Rectangle bounds = screen.Bounds;
		// Corners up to 15 pixels outside the screen still count as inside. Beyond that margin,
		// the angular DPI scale replaces the effective one.
		bounds.Inflate(15, 15);
		if (!IsPointInsideRectangle(bounds, newLocationPoint))
		{
			return screen.GetAngScale();
		}
		return screen.GetScale();
	}

	private static Point GetPointWithKoef(Point newLocationPoint, double koef)
	{
		return new Point((int)(newLocationPoint.X / koef), (int)(newLocationPoint.Y / koef));
	}

	private static bool IsPointInsideCurrentViews(UIApplication uiapp, Point currentLocationPoint, double koef)
	{
		System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.Rectangle> source = (from x in uiapp.ActiveUIDocument.GetOpenUIViews()
			select x.GetWindowRectangle());
		foreach (Autodesk.Revit.DB.Rectangle item in source)
		{
			// View rectangles are scaled the same way and widened by 30 times the scale on each
			// side before the hit test.
			Rectangle rectangle = new Rectangle((int)(item.Left / koef), (int)(item.Top / koef), (int)((item.Right - item.Left) / koef), (int)((item.Bottom - item.Top) / koef));
			rectangle.Inflate((int)(30.0 * koef), (int)(30.0 * koef));
			if (rectangle.Contains(currentLocationPoint))
			{
				return true;
			}
		}
		return false;
	}

	private static double GetTitleBarHeight(UIApplication uiapp)
	{
		return Autodesk.Windows.ComponentManager.Ribbon.ActiveTab.RibbonControl.ActualHeight;
	}

	private static Point GetStartPoint(UIApplication uiapp)
	{
		Autodesk.Revit.DB.Rectangle mainWindowExtents = uiapp.MainWindowExtents;
		double top = mainWindowExtents.Top;
		return new Point(mainWindowExtents.Left, (int)top);
	}

	private static bool IsPointInsideRectangle(Rectangle screen, Point newLocationPoint)
	{
		return screen.Contains(newLocationPoint);
	}
}
