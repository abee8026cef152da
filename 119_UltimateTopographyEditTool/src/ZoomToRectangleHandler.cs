/*
 * Zooms the active view to the extents of its visible content plus any linked-document boxes,
 * measured in a frame built from two picked points. The points arrive through one
 * HandlePointSelection overload and the UI document through the other. ZoomExtentsToMainRectangle
 * needs both, and it clears the points when it finishes, whether it zoomed, returned early or
 * threw, so each pair serves one zoom only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ZoomToRectangleHandler : IPointSelectorEventHandler
{
    private readonly IBoundingBoxProvider _boundingBoxProvider;
    private readonly IProfileEditor _profileEditor;
    /// <summary>
    /// Both points stay null until a selection arrives, and become null again after each zoom
    /// attempt.
    /// </summary>
    private XYZ _firstPoint;
    private XYZ _secondPoint;
    private UIDocument _uiDocument;

    public ZoomToRectangleHandler(IBoundingBoxProvider selectionHandler, IProfileEditor utilitiesHolder)
    {
        _boundingBoxProvider = selectionHandler;
        _profileEditor = utilitiesHolder;
    }


    public void HandlePointSelection(XYZ firstPoint, XYZ secondPoint)
    {
        _firstPoint = firstPoint;
        _secondPoint = secondPoint;
    }


    public System.Boolean HasPoints()
    {
        return _firstPoint != null && _secondPoint != null;
    }


    public void HandlePointSelection(UIDocument uiDocument)
    {
        _uiDocument = uiDocument;
    }


    /// <summary>
    /// Zooms the active view to a rectangle with the point selection frame diagonal, which includes all displayed Revit objects.
    /// </summary>
    public void ZoomExtentsToMainRectangle()
    {
        try
        {
            // Without a full point pair there is nothing to zoom to, and the finally block still
            // resets the points.
            if (_firstPoint == null || _secondPoint == null)
            {
                return;
            }

            // This is null when no open UI view matches the active graphical view.
            UIView uiView = GetMainUIView(_uiDocument);

            if (uiView == null)
            {
                return;
            }

            var displayedObjectsBoundingBox = _boundingBoxProvider.GetVisibleObjectsBoundingBox(uiView.ViewId);
            // Appending the visible-objects box guarantees at least one element, which Aggregate
            // needs as its seed. ExpandBounds grows that first box in place, so the first box
            // object in the list is itself modified.
            var boundingBoxes = _profileEditor.GetLinkElementHanlder().GetHostedLinkDocumentBoundingBoxes(_uiDocument.ActiveGraphicalView)
                .Append(displayedObjectsBoundingBox)
                .ToList();
            var expandedViewingBoundingBox = boundingBoxes.Aggregate(ExpandBounds);
            var expandedViewingBoundingBoxPoints = GetBoundingBoxPoints(expandedViewingBoundingBox);
            // Model corners are mapped into the point-based frame, so minimum and maximum are
            // taken along that frame's axes.
            var relativeToPointsTransform = GetTransformRelativeToPoints(_firstPoint, _secondPoint);
            var relativeToPointsPoints = expandedViewingBoundingBoxPoints
                .Select(p => relativeToPointsTransform.OfPoint(p)).ToList();

            var rectToZoomMinPoint = GetMinPoint(relativeToPointsPoints);
            var rectToZoomMaxPoint = GetMaxPoint(relativeToPointsPoints);
            // The minimum corner takes the maximum Z, so both zoom corners lie at the same Z in
            // the frame.
            var newRectToZoomMinPoint = new XYZ(rectToZoomMinPoint.X, rectToZoomMinPoint.Y, rectToZoomMaxPoint.Z);
            // The inverse of the returned transform maps the corners back to model coordinates for
            // ZoomAndCenterRectangle.
            var maxPointInSourceCoordSys = relativeToPointsTransform.Inverse.OfPoint(rectToZoomMaxPoint);
            var newRectToZoomMinPointInSourceCoordSys =
                relativeToPointsTransform.Inverse.OfPoint(newRectToZoomMinPoint);
            uiView.ZoomAndCenterRectangle(newRectToZoomMinPointInSourceCoordSys, maxPointInSourceCoordSys);
        }
        finally
        {
            _firstPoint = null;
            _secondPoint = null;
        }
    }


    private UIView GetMainUIView(UIDocument uidoc)
    {
        // Matches the open UI views against the active graphical view by id; if none match, the
        // result is null.
        return uidoc.GetOpenUIViews().FirstOrDefault(uv => uidoc.ActiveGraphicalView.Id.Equals(uv.ViewId));
    }


    private XYZ GetMaxPoint(IList<XYZ> points)
    {
        var xCoordinate = points.Max(p => p.X);
        var yCoordinate = points.Max(p => p.Y);
        var zCoordinate = points.Max(p => p.Z);
        return new XYZ(xCoordinate, yCoordinate, zCoordinate);
    }


    private XYZ GetMinPoint(IList<XYZ> points)
    {
        var xCoordinate = points.Min(p => p.X);
        var yCoordinate = points.Min(p => p.Y);
        var zCoordinate = points.Min(p => p.Z);
        return new XYZ(xCoordinate, yCoordinate, zCoordinate);
    }


    private Autodesk.Revit.DB.Transform GetTransformRelativeToPoints(XYZ firstPoint, XYZ secondPoint)
    {
        Autodesk.Revit.DB.Transform transform = Autodesk.Revit.DB.Transform.Identity;
        // The picked points serve as basis vectors from the origin, not as positions: X is the
        // second point, Z the negated first, and Y their normalized cross product. The inverse is
        // returned, so OfPoint maps model points into this frame.
        transform.BasisX = secondPoint;
        transform.BasisZ = firstPoint.Negate();
        transform.BasisY = firstPoint.Negate().CrossProduct(secondPoint).Normalize();
        return transform.Inverse;
    }


    private IList<XYZ> GetBoundingBoxPoints(BoundingBoxXYZ bbox)
    {
        // Each side is padded by 1 unit. For example, a min of (0,0,0) and a max of (10,5,2) give
        // corners spanning (-1,-1,-1) to (11,6,3).
        var minX = bbox.Min.X - 1;
        var minY = bbox.Min.Y - 1;
        var minZ = bbox.Min.Z - 1;
        var maxX = bbox.Max.X + 1;
        var maxY = bbox.Max.Y + 1;
        var maxZ = bbox.Max.Z + 1;
        return new System.Collections.Generic.List<XYZ>()
        {
            new XYZ(minX, minY, minZ), new XYZ(maxX, minY, minZ), new XYZ(maxX, maxY, minZ),
            new XYZ(minX, maxY, minZ), new XYZ(minX, minY, maxZ), new XYZ(maxX, minY, maxZ),
            new XYZ(maxX, maxY, maxZ), new XYZ(minX, maxY, maxZ)
        };
    }

    /// <summary>
    /// Mutates target and returns it, which suits Aggregate's accumulator.
    /// </summary>
    public BoundingBoxXYZ ExpandBounds(BoundingBoxXYZ target, BoundingBoxXYZ source)
    {
        ExpandBoundingBox(target, source.Min);
        ExpandBoundingBox(target, source.Max);

        return target;
    }


    private void ExpandBoundingBox(BoundingBoxXYZ target, XYZ point)
    {
        // Takes the component-wise minimum and maximum. For example, a target of (0,0,0)-(1,1,1)
        // and a point (2,-1,0.5) give (0,-1,0)-(2,1,1).
        target.Min = new XYZ(Math.Min(target.Min.X, point.X), Math.Min(target.Min.Y, point.Y),
            Math.Min(target.Min.Z, point.Z));
        target.Max = new XYZ(Math.Max(target.Max.X, point.X), Math.Max(target.Max.Y, point.Y),
            Math.Max(target.Max.Z, point.Z));
    }
}
