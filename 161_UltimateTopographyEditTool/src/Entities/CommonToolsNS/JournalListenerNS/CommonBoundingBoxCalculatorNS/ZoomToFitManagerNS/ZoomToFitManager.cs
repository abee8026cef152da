/*
 * Zooms the active Revit view so that one padded box around the relevant geometry fits it, seen
 * along a direction pair stored earlier. SetDirectionsForZoomToFit arms a request, Init supplies
 * the document, and ZoomToFit uses the stored directions once. ZoomToFit merges the calculator's
 * box for the view with the topography element's boxes and projects the corners into the view's
 * own axes. It maps their extent back to model space as the two corners passed to
 * ZoomAndCenterRectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS;

internal class ZoomToFitManager : IZoomToFitManager
{
    private readonly ICommonBoundingBoxCalculator _commonBoundingBoxCalculator;
    private readonly ITopoManager _topoManager;

    /// <summary>
    /// Both directions stay null until SetDirectionsForZoomToFit is called, and ZoomToFit does
    /// nothing while either is null.
    /// </summary>
    private XYZ? _viewDirection;
    private XYZ? _rightDirection;
    private UIDocument? _uiDoc;

    public ZoomToFitManager(
        ICommonBoundingBoxCalculator commonBoundingBoxCalculator,
        ITopoManager topoManager)
    {
        _commonBoundingBoxCalculator = commonBoundingBoxCalculator;
        _topoManager = topoManager;
    }

    public void SetDirectionsForZoomToFit(XYZ viewDirection, XYZ rightDirection)
    {
        _viewDirection = viewDirection;
        _rightDirection = rightDirection;
    }

    public bool NeedToBeLaunch() => _viewDirection is not null && _rightDirection is not null;

    public void Init(UIDocument uiDoc)
    {
        _uiDoc = uiDoc;
    }

    /// <summary>
    /// Init must have run first, because _uiDoc is dereferenced with the null-forgiving operator.
    /// </summary>
    public void ZoomToFit()
    {
        try
        {
            if (_viewDirection is null || _rightDirection is null)
                return;

            UIView? uiView = GetUIView(_uiDoc!);

            if (uiView is null)
                return;

            BoundingBoxXYZ commonBoundingBox = _commonBoundingBoxCalculator.GetBoundingBox(
                uiView.ViewId);

            // The calculator's box is appended last, so Aggregate always has at least one item
            // even when the topography returns no boxes. The first box in the sequence is widened
            // in place and returned as the union.
            var fullBoundingBox = _topoManager
                .GetTopoElement()
                .GetCommonBoundingBoxes(_uiDoc!.ActiveGraphicalView)
                .ToList()
                .Append(commonBoundingBox)
                .Aggregate(ExpandToContain);

            IList<XYZ> points = GetPointsFromBoundingBox(fullBoundingBox);

            Transform transform = CreateTransform(_viewDirection, _rightDirection);

            List<XYZ> transformedPoints = points.Select(transform.OfPoint).ToList();

            XYZ minPoint = GetMinPoint(transformedPoints);
            XYZ maxPoint = GetMaxPoint(transformedPoints);

            // In view axes this corner takes the smallest right and up values but the largest
            // depth, so both rectangle corners share the same depth coordinate.
            var resultView = new XYZ(minPoint.X, minPoint.Y, maxPoint.Z);

            // Despite their names, these two values are the opposite rectangle corners in model
            // coordinates.
            XYZ viewDirection = transform.Inverse.OfPoint(resultView);
            XYZ rightDirection = transform.Inverse.OfPoint(maxPoint);

            uiView.ZoomAndCenterRectangle(viewDirection, rightDirection);
        }
        finally
        {
            // Clearing here makes each armed request run at most once, even when no UIView matches
            // or an exception escapes.
            _viewDirection = null;
            _rightDirection = null;
        }
    }

    private UIView? GetUIView(UIDocument uiDoc) =>
        uiDoc.GetOpenUIViews().FirstOrDefault(x => x.ViewId.Equals(uiDoc.ActiveGraphicalView.Id));

    /// <summary>
    /// The list always holds eight points here, so Max never sees an empty sequence.
    /// </summary>
    private XYZ GetMaxPoint(List<XYZ> transformedPoints)
    {
        double maxX = transformedPoints.Max(s => s.X);
        double maxY = transformedPoints.Max(s => s.Y);
        double maxZ = transformedPoints.Max(s => s.Z);
        return new XYZ(maxX, maxY, maxZ);
    }

    private XYZ GetMinPoint(List<XYZ> transformedPoints)
    {
        double minX = transformedPoints.Min(s => s.X);
        double minY = transformedPoints.Min(s => s.Y);
        double minZ = transformedPoints.Min(s => s.Z);
        return new XYZ(minX, minY, minZ);
    }

    /// <summary>
    /// Builds a frame with X along right, Z opposite the view direction and Y as their normalized
    /// cross product. It returns the inverse, so OfPoint maps model points into view axes.
    /// </summary>
    private Transform CreateTransform(XYZ viewDirection, XYZ rightDirection)
    {
        var result = Transform.Identity;
        result.BasisX = rightDirection;
        result.BasisZ = viewDirection.Negate();
        result.BasisY = viewDirection.Negate().CrossProduct(rightDirection).Normalize();

        return result.Inverse;
    }

    private IList<XYZ> GetPointsFromBoundingBox(BoundingBoxXYZ fullBoundingBox)
    {
        // Pads every side by 0.5 model units, so a box from (0,0,0) to (10,4,2) yields corners
        // from (-0.5,-0.5,-0.5) to (10.5,4.5,2.5).
        const double offset = 0.5;

        var minX = fullBoundingBox.Min.X - offset;
        var minY = fullBoundingBox.Min.Y - offset;
        var minZ = fullBoundingBox.Min.Z - offset;
        var maxX = fullBoundingBox.Max.X + offset;
        var maxY = fullBoundingBox.Max.Y + offset;
        var maxZ = fullBoundingBox.Max.Z + offset;

        // All eight corners are kept because, after rotation into view axes, any of them can be
        // the extreme on an axis.
        return new List<XYZ>()
        {
            new XYZ(minX, minY, minZ),
            new XYZ(maxX, minY, minZ),
            new XYZ(maxX, maxY, minZ),
            new XYZ(minX, maxY, minZ),
            new XYZ(minX, minY, maxZ),
            new XYZ(maxX, minY, maxZ),
            new XYZ(maxX, maxY, maxZ),
            new XYZ(minX, maxY, maxZ),
        };
    }

    public BoundingBoxXYZ ExpandToContain(BoundingBoxXYZ bb, BoundingBoxXYZ other)
    {
        ExpandToContain(bb, other.Min);
        ExpandToContain(bb, other.Max);
        return bb;
    }

    /// <summary>
    /// Replaces Min and Max with their componentwise minimum and maximum against p, which leaves bb
    /// unchanged when p already lies inside.
    /// </summary>
    private void ExpandToContain(BoundingBoxXYZ bb, XYZ p)
    {
        bb.Min = new XYZ(Math.Min(bb.Min.X, p.X),
                         Math.Min(bb.Min.Y, p.Y),
                         Math.Min(bb.Min.Z, p.Z));
        bb.Max = new XYZ(Math.Max(bb.Max.X, p.X),
                         Math.Max(bb.Max.Y, p.Y),
                         Math.Max(bb.Max.Z, p.Z));
    }
}
