using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Point = System.Drawing.Point;

namespace ML.NewPickObjectAndOptionsBar.Handlers
{
	public static class WindowCoordinateTransformer
	{
		public static XYZ FromScreenToRevit(UIDocument uiDocument, Point p)
		{
			#region DocumentTransformations
			var uiview = GetUIView(uiDocument);
			var view = uiDocument.ActiveGraphicalView;
			Autodesk.Revit.DB.Rectangle rect = uiview.GetWindowRectangle();
			 
			// coordinates in the Revit  window
			double xCoordinate01 = (double)(p.X - rect.Left) / (rect.Right - rect.Left);
			if (xCoordinate01 > 1 || xCoordinate01 < 0)
				return null;
			double yCoordinate01
				= (double)(p.Y - rect.Bottom) / (rect.Top - rect.Bottom); // bottom is larger than top
			if (yCoordinate01 > 1 || yCoordinate01 < 0)
				return null;
			IList<XYZ> viewportCorners
				= uiview.GetZoomCorners();
			// Assumes the first corner is bottom-left and the second top-right.
			XYZ viewportBottomLeft = viewportCorners[0];
			XYZ viewportTopRight = viewportCorners[1];
			// The visible window has four sides: left right, top and bottom
			// We could also use top and bottom, which would get the interserction
			// the answer would be the same, because the lines are infinite
			Line left = Line.CreateUnbound(viewportBottomLeft, view.RightDirection);
			Line top = Line.CreateUnbound(viewportTopRight, view.UpDirection.Negate());
			// get the intersection between the lines
			XYZ locationInRevitDoc = null;
			locationInRevitDoc = WELBEBEX.CurveIntersections.GetIntersectionPoint(top, left);
			if (locationInRevitDoc == null)
				return null;
			// bring back the distances
			double distRight = locationInRevitDoc.DistanceTo(viewportBottomLeft);
			double distUp = locationInRevitDoc.DistanceTo(viewportTopRight);
			// Combine the directions and distances to obtain the intersection point
			#endregion	

			var result
				= viewportBottomLeft + view.RightDirection.Normalize() * xCoordinate01 * distRight +
				  view.UpDirection.Normalize() * yCoordinate01 * distUp;
			return result;
		}

		private static UIView GetUIView(UIDocument uiDocument)
		{
			var view = uiDocument.ActiveGraphicalView;
			// Null when the active view has no open UI view; the caller then dereferences it.
			var result = uiDocument.GetOpenUIViews().FirstOrDefault(_ => _.ViewId.IntegerValue == view.Id.IntegerValue);
			return result;
		}
	}
}
