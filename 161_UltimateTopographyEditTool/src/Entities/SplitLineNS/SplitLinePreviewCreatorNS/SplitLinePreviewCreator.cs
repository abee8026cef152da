/*
 * Keeps a live Revit preview of a split line while it is drawn. The preview has committed topo
 * points, plus one transient free point and one transient curve that follow the cursor. Each
 * ModifyPreview call deletes the previous transient point and curve, rebuilds them from the
 * committed points plus the cursor position, then regenerates the document and refreshes the view.
 * The draw mode picks the curve: a straight line, a tangent arc turned into an elevated Hermite
 * spline, a spline through all points, or an arc through three points. Init must run first because
 * it sets the document and point list that every other member uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.SplitLineNS.SplitLinePreviewCreatorNS;

internal class SplitLinePreviewCreator : ISplitLinePreviewCreator
{
    private readonly IDirectShapeCreator _directShapeCreator;
    private readonly IInterfaceManager _interfaceManager;
    private readonly ITopoPointsFactory _topoPointsFactory;
    private readonly ITopoPointsDeleter _topoPointsDeleter;
    /// <summary>
    /// Id of the direct shape drawn for the cursor curve. It is not reset after deletion, so
    /// callers rely on IsIdValid finding the element gone.
    /// </summary>
    private ElementId _lastFreeCurveId;
    private Document _doc;
    /// <summary>
    /// End direction of the previous curve. While it is null, Tangent mode falls back to a straight
    /// line.
    /// </summary>
    private XYZ? _tangentDirection;
    private UIDocument? _uiDoc;
    private IList<ITopoPoint> _previewTopoPoints;
    /// <summary>
    /// Point drawn at the cursor position; it is never part of _previewTopoPoints.
    /// </summary>
    private ITopoPoint? _freeTopoPoint;
    public SplitLinePreviewCreator(IDirectShapeCreator directShapeCreator, IInterfaceManager interfaceManager, 
        ITopoPointsFactory topoPointsFactory, ITopoPointsDeleter topoPointsDeleter)
    {
        _directShapeCreator = directShapeCreator;
        _interfaceManager = interfaceManager;
        _topoPointsFactory = topoPointsFactory;
        _topoPointsDeleter = topoPointsDeleter;
    }

    public void Init(UIApplication uiApplication)
    {
        _uiDoc = uiApplication.ActiveUIDocument;
        _previewTopoPoints = [];
        _tangentDirection = null;
        _doc = uiApplication.ActiveUIDocument.Document;
        _lastFreeCurveId = ElementId.InvalidElementId;
    }

    /// <summary>
    /// The point is rebuilt before the curve, and regeneration comes last so both new elements
    /// appear in the refreshed view.
    /// </summary>
    public void ModifyPreview(XYZ point, SplitLineDrawMode splitLineDrawMode)
    {
        RebuildFreeTopoPoint(point);
        RebuildPreviewCurve(point, splitLineDrawMode);
        Regen();
    }

    private void RebuildFreeTopoPoint(XYZ point)
    {
        DeleteLastFreePoint();
        _freeTopoPoint = _topoPointsFactory.GetTopoPoint(_doc, point, true);
    }

    private void RebuildPreviewCurve(XYZ point, SplitLineDrawMode splitLineDrawMode)
    {
        DeleteLastFreeCurve();
        // The cursor position is appended as the last point, so one committed point in Line mode
        // gives a two-point list and a line from that point to the cursor.
        var points = _previewTopoPoints.Select(s => s.XYZPoint).Append(point).ToList();
        var curve = GetCurve(points, splitLineDrawMode);
        // A null curve means the mode cannot build one yet (too few points, zero length, failed
        // arc). The old curve is already deleted, so nothing is shown until a later call succeeds.
        if (curve == null)
        {
            return;
        }
        _interfaceManager.SetLineStyle(curve, InnerLineStyle.SplitLine);
        _lastFreeCurveId = _directShapeCreator.Create(curve, true);
    }

    private void Regen()
    {
        _doc.Regenerate();
        _uiDoc.RefreshActiveView();
    }

    private void DeleteLastFreePoint()
    {
        if (_freeTopoPoint == null)
        {
            return;
        }
        _topoPointsDeleter.Delete(_doc, [_freeTopoPoint]);
        _freeTopoPoint = null;
    }

    private void DeleteLastFreeCurve()
    {
        // The id stays set after deletion, so this check stops a second Delete on an element that
        // no longer exists.
        if (!IsIdValid(_lastFreeCurveId))
        {
            return;
        }
        _doc.Delete(_lastFreeCurveId);
    }

    private Curve? CreateArcByThreePoints(List<XYZ> points)
    {
        // Two points occur when one point is committed and the other is the cursor, so the user
        // sees a line until the third point exists. Arc.Create takes the two ends first, so
        // points[1], the second click, lies on the arc and points[2] is the end; one point makes
        // the indexing throw, and the catch returns null.
        if (points.Count == 2)
        {
            return CreatePreviewLine(points);
        }
        try
        {
            return Arc.Create(points[0], points[2], points[1]);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Collects the element ids of the committed points, the cursor curve and the free point, and
    /// drops any that are invalid or already deleted.
    /// </summary>
    private IList<ElementId> GetPreviewIds() => _previewTopoPoints
        .Select(s => s.GetMainElemId())
        .Append(_lastFreeCurveId)
        .Append(_freeTopoPoint?.GetMainElemId() ?? ElementId.InvalidElementId)
        .Where(IsIdValid)
        .ToList();

    /// <summary>
    /// Committed points go through the deleter, while the curve and free point are deleted by id in
    /// one document call, and only if any of them still exist.
    /// </summary>
    public void ClearPreviewFully()
    {
        DeletePreviewPoints();
        var ids = new List<ElementId>()
            .Append(_lastFreeCurveId)
            .Append(_freeTopoPoint?.GetMainElemId() ?? ElementId.InvalidElementId)
            .Where(IsIdValid)
            .ToList();
        if (ids.Any())
        {
            _doc.Delete(ids);
        }
        _freeTopoPoint = null;
        _previewTopoPoints = [];
        _tangentDirection = null;
    }

    public void ClearPreviewExceptFirstPoint()
    {
        DeleteLastFreePoint();
        DeleteLastFreeCurve();
        var points = _previewTopoPoints.ToList();
        // The first point is excluded from deletion. With an empty list, FirstOrDefault yields
        // null and nothing is deleted.
        var topoPointsToDelete = points.Except([points.FirstOrDefault()]).ToList();
        _topoPointsDeleter.Delete(_doc, topoPointsToDelete);
        _previewTopoPoints = points.Any() ? [points.FirstOrDefault()] : [];
    }

    public void SetTangentDirection(Curve curve)
    {
        // A null curve clears the direction, which makes Tangent mode draw straight lines.
        _tangentDirection = curve != null ? GetTangentDirectionFromEndPoint(curve) : null;
    }
    
    public void AddPointToPreviewPoints(ITopoPoint topoPoint)
    {
        _previewTopoPoints.Add(topoPoint);
    }

    /// <summary>
    /// Line and Tangent finish after two committed points and ArcByThreePoints after three. A
    /// spline never finishes by point count.
    /// </summary>
    public bool IsFinishCurve(SplitLineDrawMode splitLineDrawingMode)
    {
        switch (splitLineDrawingMode)
        {
            case SplitLineDrawMode.Line:
                return _previewTopoPoints.Count > 1;
            case SplitLineDrawMode.Tangent:
                return _previewTopoPoints.Count > 1;
            case SplitLineDrawMode.Spline:
                return false;
            case SplitLineDrawMode.ArcByThreePoints:
                return _previewTopoPoints.Count > 2;
            default:
                throw new ArgumentOutOfRangeException(nameof(splitLineDrawingMode), splitLineDrawingMode, null);
        }
    }

    public Curve? GetCurveFromPreviewPoints(SplitLineDrawMode splitLineDrawMode)
    {
        var points = _previewTopoPoints.Select(s => s.XYZPoint).ToList();
        return GetCurve(points, splitLineDrawMode);
    }

    private Curve? GetCurve(List<XYZ> points, SplitLineDrawMode splitLineDrawMode)
    {
        switch (splitLineDrawMode)
        {
            case SplitLineDrawMode.Line:
                return CreatePreviewLine(points);
            case SplitLineDrawMode.Tangent:
                return CreatePreviewTangent(points, _tangentDirection);
            case SplitLineDrawMode.Spline:
                return CreateSpline(points);
            case SplitLineDrawMode.ArcByThreePoints:
                return CreateArcByThreePoints(points);
            default:
                throw new ArgumentOutOfRangeException(nameof(splitLineDrawMode), splitLineDrawMode, null);
        }
    }
    
    /// <summary>
    /// For lines, the stored direction is used. For other curves, the normalized derivative at the
    /// end parameter is compared with the last tessellated segment and negated if it points
    /// backwards, so the result always points the way the curve travels at its end.
    /// </summary>
    private XYZ GetTangentDirectionFromEndPoint(Curve curve)
    {
        if (curve is Line line)
        {
            return line.Direction;
        }
        var endParameter = curve.GetEndParameter(1);
        var tangentDerivative = curve.ComputeDerivatives(endParameter, false).BasisX;
        var tangentDirection = tangentDerivative.Normalize();
        var points = curve.Tessellate();
        var secondToEndPoint = points[points.Count - 2];
        var previousToEndPoint = (points.LastOrDefault() - secondToEndPoint).Normalize();
        if (tangentDirection.DotProduct(previousToEndPoint) > 0)
        {
            return tangentDirection;
        }
        return tangentDirection.Negate();
    }
    
    /// <summary>
    /// An id counts as valid only if it is not InvalidElementId, the document still resolves it,
    /// and the element object is still valid.
    /// </summary>
    private bool IsIdValid(ElementId id) => !id.Equals(ElementId.InvalidElementId)
        && _doc.GetElement(id) != null
        && _doc.GetElement(id).IsValidObject;
    
    private Curve? CreateSpline(List<XYZ> points)
    {
        try
        {
            // Any exception from spline creation yields null, so the preview shows no curve
            // instead of failing.
            return HermiteSpline.Create([.. points], false);
        }
        catch
        {
            return null;
        }
    }

    private Curve? CreatePreviewTangent(List<XYZ> points, XYZ? tangentDirection)
    {
        try
       {
            if (!points.Any())
            {
                return null;
            }
            if (tangentDirection == null)
            {
                return CreatePreviewLine(points);
            }
            // Only the first two points are used. With a single point, the indexing throws and the
            // catch returns null.
            var startPoint = points[0];
            var startElevation = points[0].Z;
            var finPoint = points[1];
            var finElevation = points[1].Z;
            // The construction works in the Z = 0 plane, and elevations are restored afterwards by
            // ElevateArc.
            var startXyz = GeomUtils.SetElevation(startPoint, 0);
            var normalToTangent = XYZ.BasisZ.CrossProduct(tangentDirection).Normalize();
            // The arc centre lies on this line through the start, perpendicular to the tangent,
            // and also on the chord's perpendicular bisector built next. Their intersection is the
            // centre, and a tangent parallel to the chord gives no overlap and so returns null.
            var lineUnbound = Line.CreateUnbound(startXyz, normalToTangent);
            var finXyz = GeomUtils.SetElevation(finPoint, 0);
            var vectorNormal = (finXyz - startXyz).Normalize();
            var tangentSecond = XYZ.BasisZ.CrossProduct(vectorNormal).Normalize();
            var secondXyz = (finXyz + startXyz) * 0.5;
            var nonTangentLine = Line.CreateUnbound(secondXyz, tangentSecond);
            var intersect = lineUnbound.Intersect(nonTangentLine, out var resultArray);
            if (!intersect.Equals(SetComparisonResult.Overlap))
            {
                return null;
            }
            var ints = resultArray.Cast<IntersectionResult>();
            var firstArcPoint = ints.FirstOrDefault();
            var point = firstArcPoint?.XYZPoint;
            if (point == null)
            {
                return null;
            }
            // d is the radius. Example: start (0,0), tangent +X, end (1,1) give centre (0,1) and d
            // = 1.
            var d = point.DistanceTo(startXyz);
            var centerToStartDirection = (startXyz - point).Normalize();
            var directionFromStartToFin = centerToStartDirection.CrossProduct(tangentDirection);
            var firstToThirdDirection = secondXyz - point;
            var normalToDirections = centerToStartDirection.CrossProduct(firstToThirdDirection);
            // The Z signs compare the turn implied by the tangent with the side of the chord
            // midpoint. If they differ, the on-arc point goes opposite the midpoint (major arc);
            // otherwise it goes toward it. In the example both Z values are positive, so the point
            // is (0.707, 0.293), giving a quarter arc that leaves the start along +X.
            if (Math.Sign(directionFromStartToFin.Z) != Math.Sign(normalToDirections.Z))
            {
                point = point - (secondXyz - point).Normalize().Multiply(d);
            }
            else
            {
                point = point + (secondXyz - point).Normalize().Multiply(d);
            }
            var arc = Arc.Create(startXyz, finXyz, point);
            return ElevateArc(arc, startElevation, finElevation);
        }
        catch
        {
            return null;
        }
    }

    private Curve ElevateArc(Arc arc, double startElevation, double finElevation)
    {
        // Each tessellated point gets an elevation interpolated linearly by its normalized arc
        // parameter. With start 10 and end 20, the mid-arc point gets 15, and the result is a
        // spline through these points.
        var elevArcPoints = arc.Tessellate();
        var pointsHs = new List<XYZ>();
        var firstParam = arc.GetEndParameter(0);
        var lastParam = arc.GetEndParameter(1);
        foreach (var point in elevArcPoints)
        {
            var param = arc.Project(point).Parameter;
            var normParam = (param - firstParam) / (lastParam - firstParam);
            var elevation = startElevation + ((finElevation - startElevation) * normParam);
            pointsHs.Add(GeomUtils.SetElevation(point, elevation));
        }
        return HermiteSpline.Create([..pointsHs], false);
    }

    private Curve? CreatePreviewLine(List<XYZ> points)
    {
        if (points.Count < 2)
        {
            return null;
        }
        if (points.Any(x => x == null))
        {
            return null;
        }
        // The two points must be at least 0.00001 internal units apart, or no line is built. Any
        // points beyond the first two are ignored.
        if (points[0].DistanceTo(points[1]) < 0.00001)
        {
            return null;
        }
        return Line.CreateBound(points[0], points[1]);
    }

    public int GetPreviewPointsCount() => _previewTopoPoints.Count();

    public void ClearPreviewExceptLastPoint()
    {
        DeleteLastFreePoint();
        DeleteLastFreeCurve();
        // Points whose representation is no longer valid are dropped first, so they are neither
        // deleted here nor kept.
        var points = _previewTopoPoints
            .Where(s => s.IsRepresentationValid())
            .ToList();
        var lastPoint = points.LastOrDefault();
        var topoPointsToDelete = points.Except([lastPoint]).ToList();
        _topoPointsDeleter.Delete(_doc, topoPointsToDelete);
        _previewTopoPoints = lastPoint != null && lastPoint.IsRepresentationValid() ? [lastPoint] : [];
    }

    public XYZ? GetFirstPreviewPoint()
    {
        var topoPoint = _previewTopoPoints.FirstOrDefault();
        return topoPoint?.XYZPoint;
    }

    /// <summary>
    /// Returns true only when elem is one of the current, still existing preview elements.
    /// </summary>
    public bool IsPreviewElement(Element elem)
    {
        var previewIds = GetPreviewIds();
        var previewElem = previewIds.Contains(elem.Id);
        return previewElem;
    }

    public void ClearLastFreePoint()
    {
        DeleteLastFreePoint();
        _freeTopoPoint = null;
    }
    
    /// <summary>
    /// The list is cleared in place after its points are deleted.
    /// </summary>
    public void DeletePreviewPoints()
    {
        _topoPointsDeleter.Delete(_doc, _previewTopoPoints);
        _previewTopoPoints.Clear();
    }
}
