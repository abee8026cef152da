using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal static class RevitViewMath
{	
	public static double ViewDepthOffset = 100000;
	
	
	/// <summary>
	/// Converting of mouse click coords in window to revit point in view.
	/// Without height the point lies on the view plane, otherwise on the horizontal plane at the given height.
	/// </summary>
	/// <param name="document"> Current document </param>
	/// <param name="view"> Revit view </param>
	/// <param name="mouseViewPoint"> Where user clicked in screen coordinates; null is returned when it lies outside the view window </param>
	/// <param name="height"> Point Z coordinate </param>
	public static XYZ GetWorldPointFromWindow(Document document, UIView view, System.Windows.Point mouseViewPoint, double? height) {
        // Outside the view window either ratio leaves 0..1, and null is returned before any model
        // geometry is read.
        Rectangle windowRectangle = view.GetWindowRectangle();
        double widthRatio = (mouseViewPoint.X - windowRectangle.Left) / (windowRectangle.Right - windowRectangle.Left);

        if (widthRatio > 1 || widthRatio < 0) return null;

        // Screen Y grows downward, so dividing by Top minus Bottom makes the ratio 0 at the bottom
        // edge and 1 at the top.
        double heightRatio = (mouseViewPoint.Y - windowRectangle.Bottom) / (windowRectangle.Top - windowRectangle.Bottom);

        if (heightRatio > 1 || heightRatio < 0) return null;

        IList<XYZ> corner = view.GetZoomCorners();
        XYZ bottomLeft = corner.First();
        XYZ topRight = corner.Last();
        View revitView = document.GetElement(view.ViewId) as View;
        XYZ diagonal = topRight.Subtract(bottomLeft).Normalize();
        // The sine of the diagonal's angle to the right direction gives the vertical extent. For
        // example, corners 3 across and 4 up are 5 apart, the sine is 0.8, and the result is 4.
        // Stepping that far down from the top right gives the bottom right corner.
        double diagonalAngle = diagonal.AngleTo(revitView.RightDirection);
        double cornersDistance = bottomLeft.DistanceTo(topRight);
        double xLenOnView = Math.Sin(diagonalAngle) * cornersDistance;
        XYZ bottomRight = topRight + (revitView.UpDirection.Negate() * xLenOnView);
        double xLen = bottomRight.DistanceTo(bottomLeft);
        double yLen = bottomRight.DistanceTo(topRight);
        XYZ desiredPointOnSheet = bottomLeft + (revitView.RightDirection * widthRatio * xLen) + (revitView.UpDirection * heightRatio * yLen);

        if (height != null) {
            // The point is pushed far toward the viewer and cast back along the view direction
            // onto the plane Z = height. The result is null when the view direction is horizontal.
            XYZ revitSheetPoint = desiredPointOnSheet + (revitView.ViewDirection * ViewDepthOffset);
            desiredPointOnSheet = IntersectLineWithPlane(
                revitSheetPoint, 
                revitView.ViewDirection.Negate(),
                XYZ.BasisZ,
                new XYZ(0, 0, height.Value));
        }
        
        return desiredPointOnSheet;
    }
	
	/// <summary>
	/// Returns null when the ray is parallel to the plane or an exception occurs. The parameter is
	/// not limited, so a hit behind rayStart is returned as well.
	/// </summary>
	public static XYZ IntersectLineWithPlane(XYZ rayStart, XYZ raySlope, XYZ planeNormal, XYZ planeOrigin) {
		XYZ result = null;
		double num;
		try {
			num = planeNormal.DotProduct(raySlope);
			if (Math.Abs(num) < 1E-06)
			{
				result = null;
			}
			else
			{
				double num2 = (planeNormal.DotProduct(planeOrigin) - planeNormal.DotProduct(rayStart)) / num;
				result = rayStart + raySlope * num2;
			}
		}
		catch
		{
		}
		return result;
	}
}
