using System.Drawing;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Point = System.Drawing.Point;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Converts between screen points and model points in a view: the view's window rectangle on the
/// screen is mapped linearly onto its zoom corners, in the view's plane.
/// </summary>
internal sealed class ViewPointMapper : IPointConverter
{
    private UIDocument _uiDocument;

    public void ConvertPoint(UIDocument uiDocument)
    {
        _uiDocument = uiDocument;
    }

    /// <summary>
    /// The model point under a screen point in the active view; null when no view is open.
    /// </summary>
    public XYZ ConvertPoint(Point point)
    {
        var uiView = GetActiveUIView();
        return uiView is null ? null : ConvertPoint(point, uiView);
    }

    public XYZ ConvertPoint(Point point, UIView uiView)
    {
        var (origin, right, up, width, height) = GetFrame(uiView);
        var rectangle = uiView.GetWindowRectangle();
        double u = (double)(point.X - rectangle.Left) / (rectangle.Right - rectangle.Left);
        double v = (double)(rectangle.Bottom - point.Y) / (rectangle.Bottom - rectangle.Top);
        return origin + right * (u * width) + up * (v * height);
    }

    /// <summary>
    /// The screen point of a model point in the active view; null when no view is open.
    /// </summary>
    public Point? ConvertPoint(XYZ point)
    {
        var uiView = GetActiveUIView();
        if (uiView is null) return null;
        var (origin, right, up, width, height) = GetFrame(uiView);
        var rectangle = uiView.GetWindowRectangle();
        double u = (point - origin).DotProduct(right) / width;
        double v = (point - origin).DotProduct(up) / height;
        return new Point((int)(rectangle.Left + u * (rectangle.Right - rectangle.Left)), (int)(rectangle.Bottom - v * (rectangle.Bottom - rectangle.Top)));
    }

    private UIView GetActiveUIView()
    {
        var view = _uiDocument?.ActiveGraphicalView;
        return view is null ? null : _uiDocument.GetOpenUIViews().FirstOrDefault(x => x.ViewId == view.Id);
    }

    /// <summary>
    /// The lower left zoom corner, the view's right and up directions, and the width and height of
    /// the zoomed area.
    /// </summary>
    private (XYZ, XYZ, XYZ, double, double) GetFrame(UIView uiView)
    {
        var view = (View)_uiDocument.Document.GetElement(uiView.ViewId);
        var corners = uiView.GetZoomCorners();
        var diagonal = corners[1] - corners[0];
        double width = diagonal.DotProduct(view.RightDirection);
        double height = diagonal.DotProduct(view.UpDirection);
        return (corners[0], view.RightDirection, view.UpDirection, width == 0 ? 1 : width, height == 0 ? 1 : height);
    }
}
