/*
 * Maps a window pixel to a model point on the plane of the active graphical view, using the open
 * UIView's window rectangle and zoom corners. It returns null when the panel content is visible,
 * when no open UIView matches the active view, when the pixel lies outside the view's rectangle,
 * or when the corner lines do not overlap.
 */
#region

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

#endregion

internal sealed class ScreenToModelConverter : IPointPicker2
{
    private readonly IPanelHost _panelHost;

    public ScreenToModelConverter(IPanelHost panelHost)
    {
        _panelHost = panelHost;
    }

    public XYZ TryConvert2Point(UIDocument doc, System.Drawing.Point windowPoint)
    {
        if (DoesActiveViewHasRender()) return null;
        UIView uiView = DoesActiveViewIsAppropriateType(doc);
        if (uiView == null) return null;
        View activeView = doc.ActiveGraphicalView;
        Rectangle rect = uiView.GetWindowRectangle();

        var xPercent = (double) (windowPoint.X - rect.Left) / (rect.Right - rect.Left);
        if (xPercent > 1 || xPercent < 0) return null;
        // Screen Y grows downward, so this fraction counts up from the bottom edge: with Top 100,
        // Bottom 500 and Y 400 it is (400-500)/(100-500) = 0.25.
        var yPercent = (double) (windowPoint.Y - rect.Bottom) / (rect.Top - rect.Bottom);
        if (yPercent > 1 || yPercent < 0) return null;

        IList<XYZ> corners = uiView.GetZoomCorners();
        var lowerLeft = corners[0];
        var upperRight = corners[1];

        // A line running down from the upper-right corner meets this horizontal line through the
        // lower-left corner at the lower-right corner. Its distances to the two given corners are
        // the visible width and height.
        var xAxis = Line.CreateUnbound(lowerLeft, activeView.RightDirection);

        var result = Line.CreateUnbound(upperRight, activeView.UpDirection.Negate())
            .Intersect(xAxis, out IntersectionResultArray resultArray);
        if (!result.Equals(SetComparisonResult.Overlap)) return null;
        XYZ intersectionPoint = resultArray[0].XYZPoint;
        var width = intersectionPoint.DistanceTo(lowerLeft);
        var height = intersectionPoint.DistanceTo(upperRight);
        // With xPercent 0.5, yPercent 0.25, width 40 and height 20, the result is lowerLeft moved
        // 20 along RightDirection and 5 along UpDirection.
        return lowerLeft + activeView.RightDirection.Normalize() * xPercent * width +
               activeView.UpDirection.Normalize() * yPercent * height;
    }

    private bool DoesActiveViewHasRender()
    {
        return _panelHost.IsContentVisible();
    }

    private UIView DoesActiveViewIsAppropriateType(UIDocument doc)
    {
        View activeView = doc.ActiveGraphicalView;
        if (activeView == null) return null;
        return doc.GetOpenUIViews().FirstOrDefault(i => i.ViewId.Equals(activeView.Id));
    }
}
