/*
 * Selects the elements of the active graphical view that fall inside a rectangle dragged in window
 * coordinates, in the manner of window and crossing selection. Both corners become world points,
 * which are moved onto a working plane in plan and section views. They are then mapped into a
 * frame aligned with the view, whose origin is the first corner. In that frame, each element's
 * view bounding box is compared with the rectangle, which is extended to a deep slab along the
 * view direction. A drag to the right needs full containment, any other drag only overlap, and the
 * application host's optional rectangle filter then trims the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Point = System.Windows.Point;
using Rect3D = System.Windows.Media.Media3D.Rect3D;

internal sealed class ViewRectangleSelector
{
    private readonly Document _document;
    private readonly UIDocument _activeUIDocument;
    private readonly ApplicationHost _applicationHost;
    /// <summary>
    /// Set on each call in SelectElementsInRectangle before elements are tested, and read by
    /// ElementIsSelected.
    /// </summary>
    private SelectionDirection _selectionMode;

    public ViewRectangleSelector(Document document, ApplicationHost applicationHost)
    {
        _document = document;
        _activeUIDocument = new UIDocument(document);
        _applicationHost = applicationHost;
    }

    /// <summary>
    /// Only X matters. A start at 100 and an end at 300 give LeftToRight; an end at 50, or an equal
    /// X, gives RightToLeft.
    /// </summary>
    private SelectionDirection GetDirectionMode((Point start, Point end) rect)
    {
        return rect.start.X < rect.end.X
            ? SelectionDirection.LeftToRight
            : SelectionDirection.RightToLeft;
    }

    public IList<Element> SelectElementsInRectangle((Point start, Point end) rect)
    {
        try
        {
            // Every failed check returns an empty list instead of throwing, and exceptions below
            // end the same way.
            var viewIsValid = _activeUIDocument?
                .ActiveGraphicalView?
                .IsValidObject;
            if (viewIsValid != true)
                return new List<Element>();

            // Needs the UIView that shows the active graphical view, because the window points are
            // converted through it.
            var activeView = _activeUIDocument
                .GetOpenUIViews()
                .FirstOrDefault(Predicate);
            viewIsValid = activeView?.IsValidObject;
            if (viewIsValid != true)
                return new List<Element>();

            var (rectStart, rectEnd) = CheckPointsByScreenBorder(rect, activeView);
            if (rectStart == null || rectEnd == null)
                return new List<Element>();

            // Must be set before the collector runs, because ElementIsSelected reads it while
            // ToList evaluates the Where.
            _selectionMode = GetDirectionMode(rect);
            // The projected start point becomes the origin, so the rectangle and the element boxes
            // share one view-aligned frame.
            var transformCp = GetTransformCp(rectStart);
            var myRect = Rect3D2D(new List<XYZ> { rectStart, rectEnd }, transformCp);

            var selectedElements = new FilteredElementCollector(
                    _document,
                    _activeUIDocument.ActiveGraphicalView.Id)
                .WhereElementIsNotElementType()
                .Where(e => ElementIsSelected(e, myRect, transformCp))
                .ToList();

            // The host filter runs only after the geometric test, on elements that already
            // matched.
            var filter = _applicationHost?.GetPickProcessorOptions()?.RectangleSelectionFilter;
            if (filter != null)
                selectedElements = selectedElements
                    .Where(e => filter.AllowElement(e))
                    .ToList();

            return selectedElements;
        }
        catch (Exception ex)
        {
            // ignored
        }

        return new List<Element>();
    }

    /// <summary>
    /// Converts both window points to world points and projects each onto the view's working plane.
    /// Either result may be null, which the caller checks.
    /// </summary>
    private (XYZ start, XYZ end) CheckPointsByScreenBorder(
        (Point start, Point end) rect,
        UIView activeView)
    {
        var rectStart = RevitViewMath.GetWorldPointFromWindow(
            _document,
            activeView,
            rect.start,
            null);
        var rectCheckStart = ProjectToView(rectStart);

        var rectEnd = RevitViewMath.GetWorldPointFromWindow(
            _document,
            activeView,
            rect.end,
            null);
        var rectCheckEnd = ProjectToView(rectEnd);

        var rectResult = (start: rectCheckStart, end: rectCheckEnd);
        return rectResult;
    }

    private bool ElementIsSelected(
        Element element,
        Rect3D myRect,
        Transform transformCp)
    {
        // Elements without a bounding box in this view are never selected.
        var boundingBox = element.get_BoundingBox(_activeUIDocument.ActiveGraphicalView);
        if (boundingBox == null)
            return false;

        // Only the box's min and max corners are moved into the view frame, and the rectangle
        // built from those two points is what gets tested.
        var corners2 = Enumerable.Range(0, 2)
            .Select(i => boundingBox.get_Bounds(i))
            .Select(it => transformCp.OfPoint(it))
            .ToList();

        var result = false;
        if (_selectionMode == SelectionDirection.LeftToRight)
        {
            result = myRect.Contains(Rect3D2D(corners2));
        }
        else
        {
            result = myRect.IntersectsWith(Rect3D2D(corners2));
        }

        return result;
    }

    /// <summary>
    /// Builds an axis-aligned Rect3D that spans the given points; used for element boxes that are
    /// already in the view frame.
    /// </summary>
    private Rect3D Rect3D2D(List<XYZ> corners)
    {
        var xMin = corners.Min(it => it.X);
        var xMax = corners.Max(it => it.X);

        var yMin = corners.Min(it => it.Y);
        var yMax = corners.Max(it => it.Y);

        var zMin = corners.Min(it => it.Z);
        var zMax = corners.Max(it => it.Z);

        var result = new Rect3D(
            xMin,
            yMin,
            zMin,
            Math.Abs(xMax - xMin),
            Math.Abs(yMax - yMin),
            Math.Abs(zMax - zMin));
        return result;
    }

    /// <summary>
    /// Keeps the X and Y extent of the transformed points but replaces Z with a fixed range of
    /// 1,000,000 units. The side is chosen by comparing the frame's Z axis with the reversed view
    /// direction: a match gives 0 to 1,000,000, otherwise the range is -1,000,000 to 0.
    /// </summary>
    private Rect3D Rect3D2D(List<XYZ> corners, Transform transform)
    {
        var corners2 = corners
            .Select(it => transform.OfPoint(it))
            .ToList();
        var xMin = corners2.Min(it => it.X);
        var xMax = corners2.Max(it => it.X);
        var yMin = corners2.Min(it => it.Y);
        var yMax = corners2.Max(it => it.Y);
        double zMax;
        double zMin;
        if (transform.Inverse.BasisZ.IsAlmostEqualTo(
            _activeUIDocument
                .ActiveGraphicalView
                .ViewDirection
                .Negate()
                .Normalize()))
        {
            zMax = 1000000;
            zMin = 0;
        }
        else
        {
            zMax = 0;
            zMin = -1000000;
        }

        var min = new XYZ(
            xMin,
            yMin,
            zMin);
        var max = new XYZ(
            xMax,
            yMax,
            zMax);
        var result = new Rect3D(min.X, min.Y, min.Z,
            Math.Abs(max.X - min.X), Math.Abs(max.Y - min.Y), Math.Abs(max.Z - min.Z));
        return result;
    }

    /// <summary>
    /// Builds a frame at the start point with X along the view's right direction, Z along its view
    /// direction and Y as Z cross X. It returns the inverse, which maps world points into that
    /// frame, so the start point itself maps to the origin.
    /// </summary>
    private Transform GetTransformCp(XYZ rectStart)
    {
        var transformCp = Transform.Identity;
        transformCp.Origin = rectStart;
        transformCp.BasisX = _activeUIDocument.ActiveGraphicalView.RightDirection.Normalize();
        transformCp.BasisZ = _activeUIDocument.ActiveGraphicalView.ViewDirection.Normalize();
        transformCp.BasisY = transformCp.BasisZ.CrossProduct(transformCp.BasisX).Normalize();
        var invTransform = transformCp.Inverse;

        return invTransform;
    }

    /// <summary>
    /// 3D views keep the point, plan and section views move it onto a plane of the view, and any
    /// other view keeps it.
    /// </summary>
    public XYZ ProjectToView(XYZ point)
    {
        XYZ result;
        if (_activeUIDocument.ActiveGraphicalView is View3D)
        {
            result = point;
        }
        else
        {
            if (_activeUIDocument.ActiveGraphicalView is ViewPlan viewPlan)
                result = GetRectPoint(point, viewPlan);
            else if (_activeUIDocument.ActiveGraphicalView is ViewSection viewSection)
                result = GetRectPoint(point, viewSection);
            else
                result = point;
        }

        return result;
    }

    private XYZ GetRectPoint(
        XYZ point,
        ViewSection viewSection)
    {
        // Moves the point into crop box coordinates, zeroes its local Z and maps it back, which
        // places it on the crop box's XY plane.
        var viewSectionCurrentTrans = viewSection.CropBox.Transform.Inverse;
        var viewSectionNewPoint = viewSectionCurrentTrans.OfPoint(point);
        var newPoint = new XYZ(viewSectionNewPoint.X, viewSectionNewPoint.Y, 0);
        var pointSectionTrans = viewSectionCurrentTrans.Inverse.OfPoint(newPoint);
        return pointSectionTrans;
    }

    private XYZ GetRectPoint(XYZ point, ViewPlan viewPlan)
    {
        // Sets Z to the top clip plane height, which is its level's project elevation plus the
        // offset: a level at 3.0 with an offset of 2.5 gives 5.5. If no level is found, the point
        // is left unchanged.
        var viewRange = viewPlan.GetViewRange();
        var levelId = viewRange.GetLevelId(PlanViewPlane.TopClipPlane);
        Level newLevel = _document.GetElement(levelId) as Level;
        var newPoint = point;
        if (newLevel != null)
        {
            var newPointOffset = viewRange.GetOffset(PlanViewPlane.TopClipPlane);
            var newPointLevelElevation = newLevel.ProjectElevation;
            var newElevation = newPointLevelElevation + newPointOffset;
            newPoint = new XYZ(point.X, point.Y, newElevation);
        }

        return newPoint;
    }

    /// <summary>
    /// Matches a UIView to the active graphical view by view id.
    /// </summary>
    private bool Predicate(UIView t)
    {
        var result = _activeUIDocument.ActiveGraphicalView
            .Id
            .Equals(t.ViewId);
        return result;
    }
}
