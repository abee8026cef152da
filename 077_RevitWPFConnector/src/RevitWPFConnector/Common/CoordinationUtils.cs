/*
 * Maps points between Revit model space and screen space using a view's two zoom corners. The
 * corners' diagonal and its angle to the view's right direction give the visible width and height
 * in model units, and points are then scaled as fractions of those extents. An optional elevation
 * projects a screen pick onto a horizontal plane via the ray-plane helper.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;

namespace RevitWPFConnector.Common
{
	public static class CoordinationUtils
	{
		/// <summary>
		/// Distance used to start a ray far in front of the view.
		/// </summary>
		public static double Far = 100000.0;

		public static Point TransformToScreenPoint(IEnumerable<XYZ> corners, Rect rectangle, View view, XYZ revitPoint)
		{
			XYZ firstCorner = corners.First<XYZ>();
			XYZ lastCorner = corners.Last<XYZ>();
			// Example: corners (0,0,0) and (4,3,0) with right = X, up = Y give diagonal 5, sine
			// 0.6, vertical extent 3, lower-right corner (4,0,0), width 4 and height 3.
			double angle = lastCorner.Subtract(firstCorner).Normalize().AngleTo(view.RightDirection);
			double diagonal = firstCorner.DistanceTo(lastCorner);
			double verticalExtent = Math.Sin(angle) * diagonal;
			XYZ lowerRightCorner = lastCorner + view.UpDirection.Negate() * verticalExtent;
			double viewWidth = lowerRightCorner.DistanceTo(firstCorner);
			double viewHeight = lowerRightCorner.DistanceTo(lastCorner);
			double relativeX = revitPoint.Subtract(firstCorner).DotProduct(view.RightDirection) / viewWidth;
			// Measured from the top corner, so points inside the view give values from 0 down to
			// -1, and screenY grows downward from rectangle.Top.
			double relativeY = revitPoint.Subtract(lastCorner).DotProduct(view.UpDirection) / viewHeight;
			double rectangleWidth = Math.Abs(rectangle.Right - rectangle.Left);
			double rectangleHeight = Math.Abs(rectangle.Top - rectangle.Bottom);
			double screenX = rectangle.Left + relativeX * rectangleWidth;
			double screenY = rectangle.Top - relativeY * rectangleHeight;
			return new Point(screenX, screenY);
		}

		public static XYZ IntersectRayWithPlane(XYZ point, XYZ direction, XYZ normal, XYZ origin)
		{
			XYZ intersection = null;
			try
			{
				// Solves t = (n·origin − n·point) / (n·direction). A near-zero denominator means
				// the ray runs parallel to the plane, and any exception also yields null.
				double denominator = normal.DotProduct(direction);
				if (Math.Abs(denominator) < 1e-06)
				{
					return null;
				}
				double distance = (normal.DotProduct(origin) - normal.DotProduct(point)) / denominator;
				intersection = point + direction * distance;
			}
			catch
			{
			}
			return intersection;
		}

		public static XYZ TransformToRevitPoint(Document doc, UIView uiView, Point point, double? elevation = null)
		{
			Rectangle windowRectangle = uiView.GetWindowRectangle();
			// Fractions outside 0–1 mean the point lies outside the view window, which returns
			// null.
			double relativeX = (point.X - windowRectangle.Left) / (windowRectangle.Right - windowRectangle.Left);
			if (relativeX > 1.0 || relativeX < 0.0)
			{
				return null;
			}
			// 0 at the Bottom edge and 1 at the Top edge, matching the lower corner plus
			// UpDirection.
			double relativeY = (point.Y - windowRectangle.Bottom) / (windowRectangle.Top - windowRectangle.Bottom);
			if (relativeY > 1.0 || relativeY < 0.0)
			{
				return null;
			}
			IList<XYZ> zoomCorners = new List<XYZ>();
			try
			{
				zoomCorners = uiView.GetZoomCorners();
			}
			catch
			{
			}
			// A failed or empty corner query leaves no frame to map into, so null is returned.
			if (!zoomCorners.Any<XYZ>())
			{
				return null;
			}
			XYZ firstCorner = zoomCorners.First<XYZ>();
			XYZ lastCorner = zoomCorners.Last<XYZ>();
			View view = doc.GetElement(uiView.ViewId) as View;
			double angle = lastCorner.Subtract(firstCorner).Normalize().AngleTo(view.RightDirection);
			double diagonal = firstCorner.DistanceTo(lastCorner);
			double verticalExtent = Math.Sin(angle) * diagonal;
			XYZ lowerRightCorner = lastCorner + view.UpDirection.Negate() * verticalExtent;
			double viewWidth = lowerRightCorner.DistanceTo(firstCorner);
			double viewHeight = lowerRightCorner.DistanceTo(lastCorner);
			XYZ revitPoint = firstCorner + view.RightDirection * relativeX * viewWidth + view.UpDirection * relativeY * viewHeight;
			if (elevation.HasValue)
			{
				// Starts Far along ViewDirection and casts back toward the model onto the plane z
				// = elevation. A view direction parallel to that plane gives null.
				revitPoint = IntersectRayWithPlane(revitPoint + view.ViewDirection * Far, view.ViewDirection.Negate(), XYZ.BasisZ, new XYZ(0.0, 0.0, elevation.Value));
			}
			return revitPoint;
		}
	}
}
