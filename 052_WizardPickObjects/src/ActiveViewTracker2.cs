using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

/// <summary>
/// Tracks the active view and converts between model and screen coordinates
/// </summary>
internal sealed class ActiveViewTracker2
{
    /// <summary>
    /// Refreshed on every view activation, so it can be null when no open UIView matches the active
    /// view.
    /// </summary>
    private UIDocument _uiDoc;
    private UIView _uiView;

    public ActiveViewTracker2(UIDocument uiDoc)
    {
        _uiDoc = uiDoc;
        // The handler keeps this tracker alive through the application event until Detach is
        // called.
        _uiDoc.Application.ViewActivated += Application_ViewActivated;
        _uiView = _uiDoc.GetOpenUIViews().FirstOrDefault(uiv => uiv.ViewId == _uiDoc.ActiveGraphicalView.Id);
    }

    private void Application_ViewActivated(object sender, ViewActivatedEventArgs e)
    {
        _uiView = _uiDoc.GetOpenUIViews().FirstOrDefault(uiv => uiv.ViewId == e.CurrentActiveView.Id);
    }

    /// <summary>
    /// 2D coordinate system UIView
    /// </summary>
    /// <returns></returns>
    public Transform GetActiveViewTransform()
    {
        View view = _uiDoc.ActiveGraphicalView;
        var transformation = GetTransformation(view);
        return transformation;
    }


    /// <summary>
    /// Model length in feet per screen pixel of the active view.
    /// This value can differ when the Revit window is moved to the second monitor.
    /// </summary>
    /// <returns>double value</returns>
    public double? GetViewScale()
    {
        try
        {
            // Window rectangle is in screen pixels; its width is the divisor for the
            // feet-per-pixel value.
            Autodesk.Revit.DB.Rectangle rect = _uiView.GetWindowRectangle();
            var width = (rect.Right - rect.Left);

            IList<XYZ> uiRect = _uiView.GetZoomCorners();
            // Zoom corners come as two points, lower-left first and upper-right second, in model
            // coordinates.
            var leftBottomFt = uiRect.FirstOrDefault();
            var leftTopFt = uiRect[1];

            var curView = _uiDoc.ActiveGraphicalView;

            // The horizontal line through the lower-left corner meets the vertical line through
            // the upper-right corner at the lower-right corner, so the distance is the visible
            // width in feet.
            var hLine = Line.CreateUnbound(leftBottomFt, curView.RightDirection);
            var vLine = Line.CreateUnbound(leftTopFt, curView.UpDirection);

            XYZ inters;
            if (!GeometryHelper.TryGetIntersection(hLine, vLine, out inters, 1e-06))
                return null;
            if (inters == null)
                return null;

            // Example: a visible width of 100 ft over an 800 px window gives 0.125 ft per pixel.
            var widthFt = inters.DistanceTo(leftBottomFt) / width;
            return widthFt;
        }
        catch
        {
            // Any failure, including a null _uiView, yields 1 rather than null, so callers cannot
            // tell a fallback from a real scale.
            return 1;
        }
    }

    // returns the screen location corresponding to the model point if the point lies within the active view
    // returns null otherwise
    public System.Windows.Point? ProjectToView(XYZ worldPoint)
    {
        var view = _uiDoc.ActiveGraphicalView;
        // get the corresponding UIView
        var uiView = _uiDoc.GetOpenUIViews().FirstOrDefault(uiv => uiv.ViewId == view.Id);
        if (uiView == null)
            return null;

        // convert ViewCorners and location to ViewBased coordinate system
        var uiRect = uiView.GetZoomCorners();

        // View-aligned frame with its origin at the lower-left zoom corner, so in-view points have
        // non-negative X and Y.
        Transform coorTransform = Transform.Identity;
        coorTransform.Origin = uiRect[0];
        coorTransform.BasisX = view.RightDirection;
        coorTransform.BasisY = view.UpDirection;
        coorTransform.BasisZ = view.ViewDirection;

        var params2D = uiRect.Select(xyz => coorTransform.Inverse.OfPoint(xyz)).ToList();
        var location = coorTransform.Inverse.OfPoint(worldPoint);

        // params2D[1] is the upper-right corner in this frame, so its X and Y are the visible
        // width and height in feet.
        if (location.X < 0 || location.X > params2D[1].X)
            return null;
        if (location.Y < 0 || location.Y > params2D[1].Y)
            return null;

        // convert to ratio
        double xRatio = location.X / params2D[1].X;
        if (xRatio > 1 || xRatio < 0)
            return null;

        double yRatio = location.Y / params2D[1].Y;
        if (yRatio > 1 || yRatio < 0)
            return null;

        // calc coordinates and return
        var rect = uiView.GetWindowRectangle();
        var x = (int)(rect.Left + xRatio * (rect.Right - rect.Left));
        // Screen Y grows downward, so the model up ratio is measured from the bottom edge.
        var y = (int)(rect.Bottom - yRatio * (rect.Bottom - rect.Top));
        return new System.Windows.Point(x, y);
    }

    /// <summary>
    /// Must be called when the tracker is no longer needed, or the event keeps calling into it.
    /// </summary>
    public void Detach()
    {
        _uiDoc.Application.ViewActivated -= Application_ViewActivated;
    }

    /// <summary>
    /// Returns null while no UIView matches the active view; the frame matches the one built in
    /// ProjectToView.
    /// </summary>
    private Transform GetTransformation(View view)
    {
        if (_uiView == null)
            return null;

        var uiRect = _uiView.GetZoomCorners();
        XYZ p0 = uiRect.FirstOrDefault();

        Transform result = Transform.Identity;
        result.Origin = p0;
        result.BasisX = view.RightDirection;
        result.BasisY = view.UpDirection;
        result.BasisZ = view.ViewDirection;

        return result;
    }

}
