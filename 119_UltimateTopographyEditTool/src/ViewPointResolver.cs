/*
 * Converts between screen pixel positions and model points in the active view's visible area,
 * using the view window's rectangle and its two zoom corners. The model direction returns null
 * when the view controller is suspended, when no open UI view matches the active view, or when the
 * position falls outside the window. The screen direction maps the model point into a frame whose
 * origin is the lower zoom corner, and returns null for points outside the visible area.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Point = System.Drawing.Point;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ViewPointResolver : IScreenPointConverter
{
	private readonly IToolViewController m_ViewController;
	public ViewPointResolver(IToolViewController viewController)
	{
		m_ViewController = viewController;
	}
	public XYZ ToModelPoint(UIDocument uiDocument, Point screenPoint)
	{
		if (IsSuspended())
			return null;
		UIView uiView = FindActiveUIView(uiDocument);
		if (uiView == null)
			return null;
		View view = uiDocument.ActiveGraphicalView;
		Rectangle windowRectangle = uiView.GetWindowRectangle();
		// The offset from the left edge is divided by the window width. For example, Left 100,
		// Right 500 and X 300 give 0.5.
		double horizontalRatio = (double)(screenPoint.X - windowRectangle.Left) / (windowRectangle.Right - windowRectangle.Left);
		if (horizontalRatio > 1d || horizontalRatio < 0d)
			return null;
		// Screen Y grows downward, so the ratio is measured up from the bottom edge. For example,
		// Bottom 400, Top 100 and Y 250 give -150 / -300 = 0.5.
		double verticalRatio = (double)(screenPoint.Y - windowRectangle.Bottom) / (windowRectangle.Top - windowRectangle.Bottom);
		if (verticalRatio > 1d || verticalRatio < 0d)
			return null;
		IList<XYZ> zoomCorners = uiView.GetZoomCorners();
		XYZ lowerCorner = zoomCorners[0];
		XYZ upperCorner = zoomCorners[1];
		Line bottomEdge = Line.CreateUnbound(lowerCorner, view.RightDirection);
		// A line through the upper corner, pointing down the view, meets the bottom edge at the
		// bottom-right corner of the visible area. Null is returned when no intersection point is
		// found.
		XYZ bottomRightCorner = CurveIntersectionExtensions.Intersect(Line.CreateUnbound(upperCorner, view.UpDirection.Negate()), bottomEdge).FirstOrDefault();
		if (bottomRightCorner == null)
			return null;
		double width = bottomRightCorner.DistanceTo(lowerCorner);
		double height = bottomRightCorner.DistanceTo(upperCorner);
		// The result starts at the lower corner and steps along the view's right and up directions
		// by the two ratios times the visible width and height.
		return lowerCorner + view.RightDirection.Normalize() * horizontalRatio * width + view.UpDirection.Normalize() * verticalRatio * height;
	}
	/// <summary>
	/// Does the same computation as the overload above, but uses the given UI view, view and
	/// fractional coordinates, with no active-view lookup.
	/// </summary>
	public XYZ ToModelPoint(UIView uiView, View view, double x, double y)
	{
		if (IsSuspended())
			return null;
		if (uiView == null)
			return null;
		Rectangle windowRectangle = uiView.GetWindowRectangle();
		double horizontalRatio = (x - windowRectangle.Left) / (windowRectangle.Right - windowRectangle.Left);
		if (horizontalRatio > 1d || horizontalRatio < 0d)
			return null;
		double verticalRatio = (y - windowRectangle.Bottom) / (windowRectangle.Top - windowRectangle.Bottom);
		if (verticalRatio > 1d || verticalRatio < 0d)
			return null;
		IList<XYZ> zoomCorners = uiView.GetZoomCorners();
		XYZ lowerCorner = zoomCorners[0];
		XYZ upperCorner = zoomCorners[1];
		Line bottomEdge = Line.CreateUnbound(lowerCorner, view.RightDirection);
		XYZ bottomRightCorner = CurveIntersectionExtensions.Intersect(Line.CreateUnbound(upperCorner, view.UpDirection.Negate()), bottomEdge).FirstOrDefault();
		if (bottomRightCorner == null)
			return null;
		double width = bottomRightCorner.DistanceTo(lowerCorner);
		double height = bottomRightCorner.DistanceTo(upperCorner);
		return lowerCorner + view.RightDirection.Normalize() * horizontalRatio * width + view.UpDirection.Normalize() * verticalRatio * height;
	}
	private bool IsSuspended()
	{
		return m_ViewController.IsSuspended();
	}
	private UIView FindActiveUIView(UIDocument uiDocument)
	{
		View activeView = uiDocument.ActiveGraphicalView;
		if (activeView == null)
			return null;
		// The open UI view whose ViewId equals the active graphical view's id is used. If none
		// matches, the result is null.
		return uiDocument.GetOpenUIViews().FirstOrDefault(uiView => uiView.ViewId.Equals(activeView.Id));
	}
	/// <summary>
	/// Unlike ToModelPoint, this does not check whether the view controller is suspended.
	/// </summary>
	public Point? ToScreenPoint(UIDocument uiDocument, XYZ modelPoint)
	{
		UIView uiView = FindActiveUIView(uiDocument);
		if (uiView == null)
			return null;
		View view = uiDocument.ActiveGraphicalView;
		IList<XYZ> zoomCorners = uiView.GetZoomCorners();
		// In this frame the lower zoom corner is (0,0) and the upper corner's local X and Y are
		// the visible width and height.
		Transform viewTransform = Transform.Identity;
		viewTransform.Origin = zoomCorners[0];
		viewTransform.BasisX = view.RightDirection;
		viewTransform.BasisY = view.UpDirection;
		viewTransform.BasisZ = view.ViewDirection;
		List<XYZ> localCorners = zoomCorners.Select(corner => viewTransform.Inverse.OfPoint(corner)).ToList();
		XYZ localPoint = viewTransform.Inverse.OfPoint(modelPoint);
		// A point left of, right of, below or above the visible area gives null.
		if (localPoint.X < 0d || localPoint.X > localCorners[1].X)
			return null;
		if (localPoint.Y < 0d || localPoint.Y > localCorners[1].Y)
			return null;
		double horizontalRatio = localPoint.X / localCorners[1].X;
		if (horizontalRatio > 1d || horizontalRatio < 0d)
			return null;
		double verticalRatio = localPoint.Y / localCorners[1].Y;
		if (verticalRatio > 1d || verticalRatio < 0d)
			return null;
		Rectangle windowRectangle = uiView.GetWindowRectangle();
		int x = (int)(windowRectangle.Left + horizontalRatio * (windowRectangle.Right - windowRectangle.Left));
		// The vertical ratio is flipped, because screen Y grows downward. For example, Top 100,
		// Bottom 400 and ratio 0.25 give 100 + 0.75 * 300 = 325. The int cast truncates.
		int y = (int)(windowRectangle.Top + (1d - verticalRatio) * (windowRectangle.Bottom - windowRectangle.Top));
		return new Point(x, y);
	}
}
