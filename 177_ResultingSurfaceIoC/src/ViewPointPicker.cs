/*
 * Converts a screen position inside the active view's window into a model point on that view's
 * plane, by taking the position as fractions of the window rectangle and scaling the view's zoom
 * extent by them. It returns null for an unsupported mode, an active view with no open window, a
 * position outside the window, or a missing corner intersection.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Point = System.Drawing.Point;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class ViewPointPicker : PointPickerBase
{
    private readonly HighlightSettings _settings;

    public ViewPointPicker(HighlightSettings settings)
    {
        _settings = settings;
    }

    public XYZ GetPointOnView(UIDocument uidoc, Point position)
    {
        if (IsNotSupportedMode())
            return null;

        var curView = GetCurrentWindow(uidoc);

        if (curView is null)
            return null;

        var doc = uidoc.ActiveGraphicalView;
        var rect = curView.GetWindowRectangle();
        var percentX = (position.X - rect.Left) / (double)(rect.Right - rect.Left);

        if (percentX > 1 || percentX < 0)
            return null;

        // Screen Y grows downward, so measuring from Bottom makes 0 the lower edge and 1 the upper
        // one; bottom 500, top 100 and y 400 give 0.25.
        var percentY = (position.Y - rect.Bottom) / (double)(rect.Top - rect.Bottom);

        if (percentY > 1 || percentY < 0)
            return null;

        var corners = curView.GetZoomCorners();

        var horLeft = corners[0];
        var vertUp = corners[1];

        var firstLine = Line.CreateUnbound(horLeft, doc.RightDirection);
        var secondLine = Line.CreateUnbound(vertUp, doc.UpDirection.Negate());

        // GetZoomCorners gives the lower-left and upper-right corners. The line running right from
        // the first meets the line running down from the second at the lower-right corner, which
        // yields the width and height used below.
        var point = CurveExtensions.IntersectPoints(secondLine, firstLine).FirstOrDefault();
        if (point is null)
            return null;
        var right = point.DistanceTo(horLeft);
        var up = point.DistanceTo(vertUp);
        var realPos = horLeft + (doc.RightDirection.Normalize() * (percentX * right) +
                                 doc.UpDirection.Normalize() * (percentY * up));

        return realPos;
    }

    private bool IsNotSupportedMode()
    {
        return _settings.IsNotSupportedMode();
    }

    private UIView GetCurrentWindow(UIDocument document)
    {
        var currentView = document.ActiveGraphicalView;

        return currentView is null ? null : document.GetOpenUIViews().FirstOrDefault(x => x.ViewId.Equals(currentView.Id));
    }
}
