/*
 * Builds a temporary on-screen preview of a split line being drawn over a topography. Confirmed
 * points are kept in a list, while a free point and a curve follow the cursor and are deleted and
 * recreated on every ModifyPreview call. Init must run first, because it captures the active
 * document and resets the state that every other method uses. The curve's shape depends on
 * SplitLineDrawMode: a straight line, an arc that continues a previous curve's end direction, a
 * Hermite spline, or an arc through three points. The clear methods remove different amounts of
 * the preview, keeping the first or last point when drawing continues from it.
 */
namespace UltimateTopographyEditTool.Entities.SplitLineNS.SplitLinePreviewCreatorNS;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common.EnumsNS;
using CommonToolsNS.DirectShapeCreatorNS;
using CommonToolsNS.InterfaceManagerNS;
using CommonToolsNS.TopoPointNS;
using CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using Tools;

internal class SplitLinePreviewCreator : ISplitLinePreviewCreator
{
    private readonly IDirectShapeCreator _directShapeCreator;
    private readonly IInterfaceManager _interfaceManager;
    private readonly ITopoPointsFactory _topoPointsFactory;
    private readonly ITopoPointsDeleter _topoPointsDeleter;
    /// <summary>
    /// Id of the direct shape showing the cursor-following curve, or InvalidElementId when none
    /// exists. It is not reset after deletion, so callers check it with IsIdValid.
    /// </summary>
    private ElementId _lastFreeCurveId;
    private Document _doc;
    /// <summary>
    /// End direction of the previous curve, used only in Tangent mode. When it is null, Tangent
    /// mode falls back to a straight line.
    /// </summary>
    private XYZ? _tangentDirection;
    private UIDocument _uiDoc;
    /// <summary>
    /// Points confirmed through AddPointToPreviewPoints, in the order they were added. The preview
    /// curve runs through these points and then the cursor.
    /// </summary>
    private IList<ITopoPoint> _previewTopoPoints;
    private ITopoPoint? _freeTopoPoint;

    public SplitLinePreviewCreator(
        IDirectShapeCreator directShapeCreator,
        IInterfaceManager interfaceManager,
        ITopoPointsFactory topoPointsFactory,
        ITopoPointsDeleter topoPointsDeleter)
    {
        _directShapeCreator = directShapeCreator;
        _topoPointsFactory = topoPointsFactory;
        _interfaceManager = interfaceManager;
        _topoPointsDeleter = topoPointsDeleter;
    }

    /// <summary>
    /// Must be called before any other member, since the document, view and point list are only set
    /// here.
    /// </summary>
    public void Init(UIApplication uiApplication)
    {
        _uiDoc = uiApplication.ActiveUIDocument;
        _lastFreeCurveId = ElementId.InvalidElementId;
        _previewTopoPoints = new List<ITopoPoint>();
        _doc = uiApplication.ActiveUIDocument.Document;
        _tangentDirection = null;
    }

    /// <summary>
    /// Runs on each cursor move. The point and curve are rebuilt first, then one regeneration shows
    /// both.
    /// </summary>
    public void ModifyPreview(XYZ point, SplitLineDrawMode splitLineDrawMode)
    {
        this.RebuildFreeTopoPoint(point);
        this.RebuildPreviewCurve(point, splitLineDrawMode);
        this.Regen();
    }

    private void RebuildFreeTopoPoint(XYZ point)
    {
        // Deleting before creating keeps at most one free point in the document.
        DeleteLastFreePoint();
        _freeTopoPoint = _topoPointsFactory.GetTopoPoint(_doc, point, isAFreePoint: true);
    }

    private void RebuildPreviewCurve(XYZ point, SplitLineDrawMode splitLineDrawMode)
    {
        DeleteLastFreeCurve();

        // The cursor point goes last. For example, two confirmed points A and B in
        // ArcByThreePoints mode give the list [A, B, cursor].
        var points = _previewTopoPoints
            .Select(s => s.XYZPoint)
            .Append(point)
            .ToList();

        var newCurve = GetCurve(points, splitLineDrawMode);
        // The old curve is already gone, so the view shows no curve until the cursor reaches a
        // position that yields one.
        if (newCurve is null)
        {
            return;
        }

        _interfaceManager.SetLineStyle(newCurve, InnerLineStyle.SelectPreview);
        _lastFreeCurveId = _directShapeCreator.Create(newCurve, isEnabled: true);
    }

    private void Regen()
    {
        _doc.Regenerate();
        _uiDoc.RefreshActiveView();
    }

    private void DeleteLastFreePoint()
    {
        if (_freeTopoPoint is null)
        {
            return;
        }

        _topoPointsDeleter.Delete(_doc, new List<ITopoPoint> { _freeTopoPoint });
        _freeTopoPoint = null;
    }

    private void DeleteLastFreeCurve()
    {
        if (IsIdValid(_lastFreeCurveId))
        {
            _ = _doc.Delete(_lastFreeCurveId);
        }
    }

    /// <summary>
    /// With one confirmed point plus the cursor, a straight line is previewed. Arc.Create takes
    /// both ends first and then a point on the arc, so points[0] and points[2] are the ends and
    /// points[1] lies on the arc. Any exception, including an index error when only one point is
    /// given, yields null.
    /// </summary>
    private Curve? CreateArcByThreePoints(List<XYZ> points)
    {
        if (points.Count == 2)
        {
            return this.CreatePreviewLine(points);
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
    /// Gathers the elements of the confirmed points, the curve and the free point, and drops ids
    /// that no longer resolve to live elements.
    /// </summary>
    private IList<ElementId> GetPreviewIds()
    {
        return _previewTopoPoints
            .Select(s => s.GetMainElemId())
            .Append(_lastFreeCurveId)
            .Append(_freeTopoPoint?.GetMainElemId() ?? ElementId.InvalidElementId)
            .Where(IsIdValid)
            .ToList();
    }

    public void ClearPreviewFully()
    {
        this.DeletePreviewPoints();

        // The confirmed points are already deleted above. The curve and free point are then
        // deleted in one call, and only when at least one of them still exists.
        List<ElementId> toDelete = new List<ElementId>()
            .Append(_lastFreeCurveId)
            .Append(_freeTopoPoint?.GetMainElemId() ?? ElementId.InvalidElementId)
            .Where(IsIdValid)
            .ToList();

        if (toDelete.Any())
        {
            _doc.Delete(toDelete);
        }

        _freeTopoPoint = null;
        _previewTopoPoints = new List<ITopoPoint>();
        _tangentDirection = null;
    }

    /// <summary>
    /// For example, [A, B, C] deletes B and C and keeps A. An empty list sends an empty list to the
    /// deleter and stays empty.
    /// </summary>
    public void ClearPreviewExceptFirstPoint()
    {
        this.DeleteLastFreePoint();
        this.DeleteLastFreeCurve();

        List<ITopoPoint> allPoints = _previewTopoPoints.ToList();

        List<ITopoPoint> toDelete = allPoints
            .Except(new List<ITopoPoint> { allPoints.FirstOrDefault() })
            .ToList();
        _topoPointsDeleter.Delete(_doc, toDelete);

        _previewTopoPoints = allPoints.Any()
            ? new List<ITopoPoint> { allPoints.FirstOrDefault() }
            : new List<ITopoPoint>();
    }

    public void SetTangentDirection(Curve? curve)
    {
        // Passing null clears the direction, so Tangent mode then draws plain lines.
        _tangentDirection = curve is null ? null : GetTangentDirectionFromEndPoint(curve);
    }

    public void AddPointToPreviewPoints(ITopoPoint topoPoint)
    {
        _previewTopoPoints.Add(topoPoint);
    }

    /// <summary>
    /// Line and Tangent mode finish once two points are confirmed, and ArcByThreePoints once three
    /// are. Spline never finishes here. An undefined mode throws.
    /// </summary>
    public bool IsFinishCurve(SplitLineDrawMode splitLineDrawingMode)
    {
        return splitLineDrawingMode switch
        {
            SplitLineDrawMode.Line => _previewTopoPoints.Count > 1,
            SplitLineDrawMode.Tangent => _previewTopoPoints.Count > 1,
            SplitLineDrawMode.Spline => false,
            SplitLineDrawMode.ArcByThreePoints => _previewTopoPoints.Count > 2,
            _ => throw new ArgumentOutOfRangeException(
                nameof(splitLineDrawingMode),
                splitLineDrawingMode,
                null)
        };
    }

    /// <summary>
    /// Uses only the confirmed points, not the cursor.
    /// </summary>
    public Curve? GetCurveFromPreviewPoints(SplitLineDrawMode splitLineDrawMode)
    {
        var points = _previewTopoPoints
            .Select(s => s.XYZPoint)
            .ToList();

        return this.GetCurve(points, splitLineDrawMode);
    }

    private Curve? GetCurve(List<XYZ> points, SplitLineDrawMode splitLineDrawMode)
    {
        return splitLineDrawMode switch
        {
            SplitLineDrawMode.Line => this.CreatePreviewLine(points),
            SplitLineDrawMode.Tangent => this.CreatePreviewTangent(points, _tangentDirection),
            SplitLineDrawMode.Spline => this.CreateSpline(points),
            SplitLineDrawMode.ArcByThreePoints => this.CreateArcByThreePoints(points),
            _ => throw new ArgumentOutOfRangeException(
                nameof(splitLineDrawMode),
                splitLineDrawMode,
                null)
        };
    }

    /// <summary>
    /// Lines return their own direction. Other curves take the first derivative at the end
    /// parameter and compare it with the last tessellated segment. If the two point in opposite
    /// directions, the derivative is flipped, so the result points out of the curve's end.
    /// </summary>
    private XYZ GetTangentDirectionFromEndPoint(Curve curve)
    {
        if (curve is Line line)
        {
            return line.Direction;
        }

        var endParameter = curve.GetEndParameter(1);

        var derivativesUnit = curve.ComputeDerivatives(endParameter, false).BasisX.Normalize();

        var tessellation = curve.Tessellate();
        var preLastPoint = tessellation[tessellation.Count - 2];
        var endTangentUnit = (tessellation.LastOrDefault() - preLastPoint).Normalize();

        if (derivativesUnit.DotProduct(endTangentUnit) > 0)
        {
            return derivativesUnit;
        }

        return derivativesUnit.Negate();
    }

    /// <summary>
    /// An id counts as valid only when it is not InvalidElementId and still resolves to a live
    /// element, so ids of deleted elements fail.
    /// </summary>
    private bool IsIdValid(ElementId id)
    {
        return !id.Equals(ElementId.InvalidElementId)
               && _doc.GetElement(id) is { IsValidObject: true };
    }

    /// <summary>
    /// Passes all points through. Any exception from HermiteSpline.Create, for example on too few
    /// points, yields null.
    /// </summary>
    private Curve? CreateSpline(List<XYZ> points)
    {
        try
        {
            return HermiteSpline.Create(points, false);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Works in the XY plane. The arc's centre lies on the line through the start that is
    /// perpendicular to the tangent, and also on the perpendicular bisector of the chord to the
    /// cursor. Their intersection gives the centre and the radius. With a single point, points[1]
    /// throws and the catch returns null.
    /// </summary>
    private Curve? CreatePreviewTangent(List<XYZ> points, XYZ? tangentDirection)
    {
        try
        {
            if (!points.Any())
            {
                return null;
            }

            if (tangentDirection is null)
            {
                return this.CreatePreviewLine(points);
            }

            var point1 = points[1];

            var point0 = points[0]
                .SetElevation(0);

            var point2 = XYZ.BasisZ.CrossProduct(tangentDirection).Normalize();

            Curve lineTangent = Line.CreateUnbound(point0, point2);

            var point4 = point1
                .SetElevation(0);

            var point3Unit =
                (point4 - point0).Normalize();

            var point5 =
                XYZ.BasisZ.CrossProduct(point3Unit).Normalize();

            var point6 =
                (point4 + point0) * 0.5;

            Curve lineNormal = Line.CreateUnbound(point6, point5);

            // When the cursor lies straight ahead along the tangent, the two lines are parallel,
            // no Overlap result is produced, and null is returned.
            var resultComparison = lineTangent.Intersect(lineNormal, out var xyzs);

            if (!resultComparison.Equals(SetComparisonResult.Overlap))
            {
                return null;
            }

            var intersectionResultXYZ = xyzs.Cast<IntersectionResult>().FirstOrDefault()?.XYZPoint;
            if (intersectionResultXYZ is null)
            {
                return null;
            }

            var rad = intersectionResultXYZ.DistanceTo(point0);

            // Starts with the point at the radius from the centre toward the chord midpoint, which
            // is the middle of the shorter arc.
            var pointOnArcXYZ = intersectionResultXYZ + (point6 - intersectionResultXYZ).Normalize() * rad;

            var ccla = (point0 - intersectionResultXYZ).Normalize()
                .CrossProduct(tangentDirection);

            var curreff = point6 - intersectionResultXYZ;

            var cdlc = (point0 - intersectionResultXYZ).Normalize()
                .CrossProduct(curreff);

            // ccla's sign gives the turning direction that the tangent sets, and cdlc's sign gives
            // the side of the chord midpoint. If the signs differ, the arc must sweep the other
            // way, so the opposite point (the middle of the longer arc) is used.
            if (Math.Sign(ccla.Z) != Math.Sign(cdlc.Z))
            {
                pointOnArcXYZ = intersectionResultXYZ - (point6 - intersectionResultXYZ).Normalize() * rad;
            }

            Arc arc = Arc.Create(point0, point4, pointOnArcXYZ);

            return this.ElevateArc(arc, points[0].Z, point1.Z);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Raises a flat arc linearly from startElevation to finElevation along its parameter. For
    /// example, with start 10 and end 20, a tessellated point halfway along the parameter range
    /// gets Z 15. The result is a Hermite spline through these points, not an Arc.
    /// </summary>
    private Curve? ElevateArc(Arc arc, double startElevation, double finElevation)
    {
        var lineList = arc.Tessellate();

        var lineNewPointList = new List<XYZ>();
        var startEdge = arc.GetEndParameter(0);
        var endEdge = arc.GetEndParameter(1);

        foreach (XYZ line in lineList)
        {
            var lineProject = arc.Project(line);
            var currentValue = (lineProject.Parameter - startEdge) / (endEdge - startEdge);
            var elevation = startElevation + ((finElevation - startElevation) * currentValue);

            lineNewPointList.Add(line.SetElevation(elevation));
        }

        return HermiteSpline.Create(lineNewPointList, false);
    }

    /// <summary>
    /// Only the first two points are used. Points closer than five times Eps give no line.
    /// </summary>
    private Curve? CreatePreviewLine(List<XYZ> points)
    {
        if (points.Count < 2)
        {
            return null;
        }

        if (points.Any(x => x is null))
        {
            return null;
        }

        var deltaXY = points[0].DistanceTo(points[1]);
        if (deltaXY < Consts.Eps * 5)
        {
            return null;
        }

        return Line.CreateBound(points[0], points[1]);
    }

    public int GetPreviewPointsCount()
    {
        return _previewTopoPoints.Count();
    }

    /// <summary>
    /// Points whose representation is invalid are dropped from the list without being passed to the
    /// deleter. For example, with [A, B, C] all valid, A and B are deleted and C is kept.
    /// </summary>
    public void ClearPreviewExceptLastPoint()
    {
        this.DeleteLastFreePoint();
        this.DeleteLastFreeCurve();

        var topoPoints = _previewTopoPoints
            .Where(s => s.IsRepresentationValid())
            .ToList();

        var lasPoint = topoPoints.LastOrDefault();

        List<ITopoPoint> toDelete = topoPoints
            .Except(new List<ITopoPoint> { lasPoint })
            .ToList();

        _topoPointsDeleter.Delete(_doc, toDelete);

        _previewTopoPoints = lasPoint is not null && lasPoint.IsRepresentationValid()
            ? new List<ITopoPoint> { lasPoint }
            : new List<ITopoPoint>();
    }

    /// <summary>
    /// Returns null when no point has been confirmed.
    /// </summary>
    public XYZ? GetFirstPreviewPoint()
    {
        ITopoPoint? res = _previewTopoPoints
            .FirstOrDefault();

        if (res is null)
        {
            return null;
        }

        return res.XYZPoint;
    }

    public bool IsPreviewElement(Element elem)
    {
        return this.GetPreviewIds().Contains(elem.Id);
    }

    public void ClearLastFreePoint()
    {
        this.DeleteLastFreePoint();
        _freeTopoPoint = null;
    }

    /// <summary>
    /// Removes only the confirmed points. The curve, the free point and the tangent direction stay.
    /// The same list instance is cleared in place rather than replaced.
    /// </summary>
    public void DeletePreviewPoints()
    {
        _topoPointsDeleter.Delete(_doc, _previewTopoPoints);
        _previewTopoPoints.Clear();
    }
}
