/*
 * Collects clicked points into a split-line preview in a Revit document and turns them into a
 * stored preview curve once the current drawing mode has enough points. Init has to run first: it
 * resets the lists and creates two DirectShape elements, one for the cursor point and one for the
 * rubber-band curve. SetFreePoint redraws the rubber band from the stored points plus the cursor.
 * AddPointToPreview stores a topo point and, when the mode is complete, builds the curve and
 * checks it against itself, the environment creases and earlier preview curves before keeping it
 * as its own DirectShape. The end tangent and the end point of each accepted curve carry over to
 * the next segment.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurveSelfIntersectorCheckerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.SplitLinesIntersectMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.Tools;

#endregion

namespace UltimateTopographyEditTool.Entities.SplitLineNS.SplitLinePreviewCreatorEndByButtonNS;

internal class SplitLinePreviewCreatorEndByButton : ISplitLinePreviewCreatorEndByButton
{
    private readonly IViewModelManager _viewModelManager;
    private readonly IInterfaceManager _interfaceManager;
    private readonly IDirectShapeCreator _directShapeCreator;
    private readonly ICurveSelfIntersectorChecker _selfIntersectorChecker;
    private readonly ITopoManager _topoManager;
    /// <summary>
    /// Ids of the DirectShape elements holding accepted curves, in acceptance order;
    /// GetPreviewCurvesIds hands out this same list object.
    /// </summary>
    private IList<ElementId> _previewCurveIds;
    private readonly IRTreeXYZComparer _rTreeXyzComparer;
    private readonly ISpltLinesIntersectMessage _spltLinesIntersectMessage;
    private readonly ITopoPointsFactory _topoPointsFactory;
    private readonly ITopoPointsDeleter _topoPointsDeleter;
    private Document _doc;
    /// <summary>
    /// Rubber-band shape; its geometry is replaced on every SetFreePoint and emptied when a curve
    /// is accepted.
    /// </summary>
    private DirectShape _freeCurveDirectShape;
    private DirectShape _freePointDirectShape;
    /// <summary>
    /// Points of the segment in progress; after a curve is accepted it holds only the point the
    /// next segment starts from.
    /// </summary>
    private IList<ITopoPoint> _previewPoints;
    /// <summary>
    /// Stays null until a curve is accepted, so in Tangent mode the first segment is drawn as a
    /// straight line.
    /// </summary>
    private XYZ _tangentDirection;
    private UIDocument _uiDoc;

    public SplitLinePreviewCreatorEndByButton(IViewModelManager viewModelManager,
        IInterfaceManager interfaceManager, IDirectShapeCreator directShapeCreator,
        ICurveSelfIntersectorChecker selfIntersectorChecker, ITopoManager topoManager,
        IRTreeXYZComparer rTreeXyzComparer,
        ISpltLinesIntersectMessage spltLinesIntersectMessage,
        ITopoPointsFactory topoPointsFactory, ITopoPointsDeleter topoPointsDeleter)
    {
        _viewModelManager = viewModelManager;
        _interfaceManager = interfaceManager;
        _directShapeCreator = directShapeCreator;
        _selfIntersectorChecker = selfIntersectorChecker;
        _topoManager = topoManager;
        _rTreeXyzComparer = rTreeXyzComparer;
        _spltLinesIntersectMessage = spltLinesIntersectMessage;
        _topoPointsFactory = topoPointsFactory;
        _topoPointsDeleter = topoPointsDeleter;
    }

    /// <summary>
    /// Must be called before any other member, since every field used later is set here;
    /// DirectShape.CreateElement needs an open transaction.
    /// </summary>
    public void Init(UIDocument uiDoc)
    {
        _previewCurveIds = new List<ElementId>();
        _uiDoc = uiDoc;
        _doc = uiDoc.Document;
        _previewPoints = new List<ITopoPoint>();
        _freePointDirectShape = DirectShape.CreateElement(uiDoc.Document,
            new ElementId(BuiltInCategory.OST_GenericModel));
        _freeCurveDirectShape = DirectShape.CreateElement(uiDoc.Document,
            new ElementId(BuiltInCategory.OST_GenericModel));
        _tangentDirection = null;

        _directShapeCreator.SetPresentationType(_freeCurveDirectShape, true);
    }

    /// <summary>
    /// A null curve (too few points, points under 5 mm apart, a failed spline or tangent arc)
    /// leaves the points untouched for more clicks. An invalid curve posts the message and keeps
    /// only the first point, so the segment restarts from the same start. The tangent is stored
    /// before the next point is kept.
    /// </summary>
    public void CreateAndAddCurveFromCurrentPreviewPoints()
    {
        var splitLineDrawMode = _viewModelManager.GetSplitLineDrawingMode();
        var previewPointsXyz = _previewPoints.Select(s => s.XYZPoint)
            .ToList();
        var newCurve = CreateCurve(previewPointsXyz, splitLineDrawMode);
        if (newCurve == null)
        {
            return;
        }

        if (!CheckIsCurveValid(newCurve))
        {
            ShowIntersectingMessage();
            ClearPreviewPointsExceptFirst();

            return;
        }

        if (IsLastFreeCurveValid())
        {
            ResetShapeLastFreeCurve();
        }

        if (IsLastFreePointValid())
        {
            ResetShapeFreePoint();
        }

        SetTangentDirection(newCurve);

        var newElemId = _directShapeCreator.Create(newCurve, false);
        _previewCurveIds.Add(newElemId);
        _interfaceManager.SetLineStyle(newCurve, InnerLineStyle.Highlight);

        // Arc.Create takes the two ends first and a point on the arc third, so for clicks A, B, C
        // the arc runs from A to B through C and the next segment starts at B.
        var lastPreviewPoint = splitLineDrawMode == SplitLineDrawMode.ArcByThreePoints
            ? _previewPoints[1]
            : _previewPoints.LastOrDefault();

        // The kept point is cloned rather than reused, and the Where drops the null that
        // LastOrDefault gives for an empty list.
        _previewPoints = new List<ITopoPoint> { lastPreviewPoint?.Clone() }
            .Where(x => x != null)
            .ToList();
    }

    private void ShowIntersectingMessage()
    {
        _spltLinesIntersectMessage.Post(_doc);
    }

    private bool CheckIsCurveValid(Curve curve)
    {
        return !IsSelfIntersecting(curve) && !DoIntersectOtherCreaseInPlane(curve);
    }

    /// <summary>
    /// Tests the candidate against the environment crease lines and against every accepted preview
    /// curve, the latter broken into straight segments first.
    /// </summary>
    private bool DoIntersectOtherCreaseInPlane(Curve curve)
    {
        var envCreases = _topoManager.GetEnvCreases();
        var envCreasesLines = envCreases.Select(s => s.Line)
            .ToList();

        // Elements whose geometry has no curve are skipped rather than failing the check.
        var previewCurves = _previewCurveIds.Select(_doc.GetElement)
            .Select(s => s.get_Geometry(new Options())
                .OfType<Curve>()
                .FirstOrDefault())
            .Where(x => x != null);

        var previewLines = previewCurves.SelectMany(TessellateToLines)
            .ToList();

        var lines = envCreasesLines.Concat(previewLines);

        return _selfIntersectorChecker.DoIntersectAnyCurveInPlane(curve, lines.ToList());
    }

    /// <summary>
    /// Tessellated points within 5 mm of each other are merged, then consecutive points are joined,
    /// so 4 distinct points give 3 lines and fewer than 2 give none. Merging keeps segments long
    /// enough for Line.CreateBound.
    /// </summary>
    private IList<Line> TessellateToLines(Curve curve)
    {
        var points = curve.Tessellate();
        var distinctPoints = _rTreeXyzComparer.InitialiseAndDistinct(points, 5.mm2ft(), false);
        var lines = new List<Line>();
        for (var i = 0; i < distinctPoints.Count - 1; i += 1)
        {
            var point = distinctPoints[i];
            var nextPoint = distinctPoints[i + 1];
            lines.Add(Line.CreateBound(point, nextPoint));
        }

        return lines;
    }

    private bool IsSelfIntersecting(Curve curve)
    {
        return _selfIntersectorChecker.IsCurveSelfIntersectingInPlane(curve);
    }

    /// <summary>
    /// Reads the curve back from each stored element and returns clones, so callers can change the
    /// results without touching element geometry.
    /// </summary>
    public IList<Curve> GetPreviewCurves()
    {
        return _previewCurveIds.Select(_doc.GetElement)
            .Select(s => s.get_Geometry(new Options())
                .OfType<Curve>()
                .FirstOrDefault())
            .Where(x => x != null)
            .Select(s => s.Clone())
            .ToList();
    }

    public IList<ElementId> GetPreviewCurvesIds()
    {
        return _previewCurveIds;
    }

    /// <summary>
    /// Each click becomes a topo point in the document. The regenerate and refresh make a
    /// just-finished curve visible at once.
    /// </summary>
    public void AddPointToPreview(XYZ point)
    {
        var topoPoint = CreateTopoPoint(point);
        _previewPoints.Add(topoPoint);

        var splitLineDrawMode = _viewModelManager.GetSplitLineDrawingMode();
        var isCurveFinished = CheckForCurveFinish(_previewPoints.Count, splitLineDrawMode);
        if (!isCurveFinished)
        {
            return;
        }

        CreateAndAddCurveFromCurrentPreviewPoints();
        _doc.Regenerate();
        _uiDoc.RefreshActiveView();
    }

    private void SetTangentDirection(Curve curve)
    {
        _tangentDirection = curve == null ? null : GetTangentDirectionFromEndPoint(curve);
    }

    /// <summary>
    /// For a line the direction is exact. Otherwise the end derivative is compared with the vector
    /// from the second-last to the last tessellated point, and is negated if their dot product is
    /// zero or less, so the result points onward past the end.
    /// </summary>
    private XYZ GetTangentDirectionFromEndPoint(Curve curve)
    {
        if (curve is Line line)
        {
            return line.Direction;
        }

        var endParam = curve.GetEndParameter(1);
        var direction = curve.ComputeDerivatives(endParam, false).BasisX.Normalize();
        var curvePoints = curve.Tessellate();
        var tangentClosestPoint = curvePoints[curvePoints.Count - 2];
        var tangentVec = (curvePoints.LastOrDefault() - tangentClosestPoint).Normalize();
        if (direction.DotProduct(tangentVec) <= 0)
        {
            return direction.Negate();
        }

        return direction;
    }

    /// <summary>
    /// Spline never completes here, so a spline is only committed by calling
    /// CreateAndAddCurveFromCurrentPreviewPoints directly.
    /// </summary>
    private bool CheckForCurveFinish(int previewPointsCount,
        SplitLineDrawMode splitLineDrawingMode)
    {
        return splitLineDrawingMode switch
        {
            SplitLineDrawMode.Line => previewPointsCount == 2,
            SplitLineDrawMode.Tangent => previewPointsCount == 2,
            SplitLineDrawMode.Spline => false,
            SplitLineDrawMode.ArcByThreePoints => previewPointsCount == 3,
            _ => throw new ArgumentOutOfRangeException(nameof(splitLineDrawingMode),
                splitLineDrawingMode, null)
        };
    }

    /// <summary>
    /// In Line mode with one stored point this draws a line from that point to the cursor. With no
    /// stored points the curve is null and the rubber band stays empty.
    /// </summary>
    public void SetFreePoint(XYZ point)
    {
        _freePointDirectShape.SetShape(new List<GeometryObject> { Point.Create(point) });

        var previewPoints = _previewPoints.Select(s => s.XYZPoint);
        RecreateFreeCurve(previewPoints.Append(point)
            .ToList());
    }

    public int GetPreviewPointsCount()
    {
        return _previewPoints.Count;
    }

    /// <summary>
    /// Unlike ClearPreviewPointsExceptFirst, this also resets the tangent, so the next Tangent
    /// segment starts straight.
    /// </summary>
    public void ClearPreviewPoints()
    {
        _topoPointsDeleter.Delete(_doc, _previewPoints);
        _previewPoints = new List<ITopoPoint>();

        _tangentDirection = null;
    }

    /// <summary>
    /// Every point but the first is deleted from the document; the first stays both in the document
    /// and in the list.
    /// </summary>
    public void ClearPreviewPointsExceptFirst()
    {
        var toDelete = _previewPoints.Where((x, index) => index != 0)
            .ToList();
        _topoPointsDeleter.Delete(_doc, toDelete);

        _previewPoints = new List<ITopoPoint> { _previewPoints.FirstOrDefault() }
            .Where(x => x != null)
            .ToList();
    }

    /// <summary>
    /// The old rubber band is cleared first, so a curve that cannot be built leaves nothing drawn
    /// instead of a stale curve.
    /// </summary>
    private void RecreateFreeCurve(IList<XYZ> points)
    {
        if (IsLastFreeCurveValid())
        {
            ResetShapeLastFreeCurve();
        }

        var splitLineDrawMode = _viewModelManager.GetSplitLineDrawingMode();
        var freeCurve = CreateCurve(points, splitLineDrawMode);
        if (freeCurve == null)
        {
            return;
        }

        _interfaceManager.SetLineStyle(freeCurve, InnerLineStyle.Highlight);
        _directShapeCreator.SetShapeForAbsoluteVisibility(_freeCurveDirectShape,
            new List<GeometryObject> { freeCurve });
    }

    private Curve CreateCurve(IList<XYZ> points, SplitLineDrawMode splitLineDrawMode)
    {
        return splitLineDrawMode switch
        {
            SplitLineDrawMode.Line => CreatePreviewLine(points),
            SplitLineDrawMode.Tangent => CreatePreviewTangent(points, _tangentDirection),
            SplitLineDrawMode.Spline => CreateSpline(points),
            SplitLineDrawMode.ArcByThreePoints => CreateArcByThreePoints(points),
            _ => throw new ArgumentOutOfRangeException(nameof(splitLineDrawMode),
                splitLineDrawMode, null)
        };
    }

    /// <summary>
    /// Only the first two points are used; any further points are ignored.
    /// </summary>
    private Curve CreatePreviewLine(IList<XYZ> points)
    {
        if (points.Count < 2 || points.Any(x => x == null))
        {
            return null;
        }

        if (points[0].DistanceTo(points[1]) < 5.mm2ft())
        {
            return null;
        }

        return Line.CreateBound(points[0], points[1]);
    }

    /// <summary>
    /// The arc is built flat at elevation 0. Its center lies where the line through the start,
    /// perpendicular to the tangent, meets the perpendicular bisector of the chord. With one point,
    /// points[1] throws and the catch returns null.
    /// </summary>
    private Curve CreatePreviewTangent(IList<XYZ> points, XYZ tangentDirection)
    {
        Arc arc;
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

            var startTanSet = points[0];
            var finTanSet = points[1];

            var tangentNormal = XYZ.BasisZ.CrossProduct(tangentDirection)
                .Normalize();
            var startPoint = startTanSet.SetElevation(0d);
            var line0 = Line.CreateUnbound(startPoint, tangentNormal);
            var finPoint = finTanSet.SetElevation(0d);
            var chordDirection = (finPoint - startPoint).Normalize();
            var bisectorDirection = XYZ.BasisZ.CrossProduct(chordDirection)
                .Normalize();
            var mid = (finPoint + startPoint) * 0.5;
            var line1 = Line.CreateUnbound(mid, bisectorDirection);

            // Only Overlap, a single crossing, yields a center. A finish point straight ahead
            // along the tangent makes the two lines parallel, so no arc is built.
            var result = line0.Intersect(line1, out var resultArray);
            switch (result)
            {
                case SetComparisonResult.Equal:
                    return null;
                case SetComparisonResult.Superset:
                    return null;
                case SetComparisonResult.Subset:
                    return null;
                case SetComparisonResult.Disjoint:
                    return null;
                case SetComparisonResult.Overlap:
                    var centerArray = resultArray.Cast<IntersectionResult>()
                        .FirstOrDefault();
                    var center = centerArray?.XYZPoint;
                    if (center == null)
                    {
                        return null;
                    }

                    var radius = center.DistanceTo(startPoint);
                    var dir1 = (startPoint - center).Normalize();
                    var vec = dir1.CrossProduct(tangentDirection);
                    var vec3 = dir1.CrossProduct(mid - center);

                    // Starts from the circle point over the chord midpoint, which gives the short
                    // arc. If the Z signs of dir1 crossed with the tangent and dir1 crossed with
                    // the midpoint direction differ, the short arc would leave the start against
                    // the tangent, so the opposite circle point is used and the long arc is built
                    // instead.
                    var s1P = center + (mid - center).Normalize() * radius;
                    if (Math.Sign(vec.Z) != Math.Sign(vec3.Z))
                    {
                        s1P = center - (mid - center).Normalize() * radius;
                    }

                    arc = Arc.Create(startPoint, finPoint, s1P);
                    break;
                default:
                    return null;
            }

            // The real Z values of both clicked points are put back here.
            return ElevateArc(arc, startTanSet.Z, finTanSet.Z);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Each tessellated point gets a Z interpolated linearly by its arc parameter: with start 10
    /// and finish 20, a point halfway along the parameter range gets 15. The result is a
    /// HermiteSpline, not an Arc, so its end tangent comes from the derivative branch.
    /// </summary>
    private Curve ElevateArc(Arc arc, double startElevation, double finElevation)
    {
        var tessellateCurve = arc.Tessellate();
        var elevatedCurvePoints = new List<XYZ>();

        var startParam = arc.GetEndParameter(0);
        var endParam = arc.GetEndParameter(1);
        foreach (var curvePoint in tessellateCurve)
        {
            double curveParam = arc.Project(curvePoint)
                .Parameter;
            double t = (curveParam - startParam) / (endParam - startParam);
            double newZ = startElevation + ((finElevation - startElevation) * t);
            elevatedCurvePoints.Add(curvePoint.SetElevation(newZ));
        }

        return HermiteSpline.Create(elevatedCurvePoints, false);
    }

    /// <summary>
    /// Any exception from HermiteSpline.Create, such as too few points, gives null, so the caller
    /// treats it as not yet drawable.
    /// </summary>
    private Curve CreateSpline(IList<XYZ> points)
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
    /// With two points a straight line is previewed. With fewer than two, indexing fails and null
    /// is returned. Collinear points make Arc.Create throw, which also gives null.
    /// </summary>
    private Curve CreateArcByThreePoints(IList<XYZ> points)
    {
        if (points.Count == 2)
        {
            return CreatePreviewLine(points);
        }

        try
        {
            return Arc.Create(points[0], points[1], points[2]);
        }
        catch
        {
            return null;
        }
    }

    private void ResetShapeLastFreeCurve()
    {
        _directShapeCreator.SetShapeForAbsoluteVisibility(_freeCurveDirectShape,
            new List<GeometryObject>());
    }

    /// <summary>
    /// True when the rubber-band element's id still resolves to a live element in the document.
    /// </summary>
    private bool IsLastFreeCurveValid()
    {
        return _freePointDirectShape == null
            ? false
            : IsIdValid(_freeCurveDirectShape.Id);
    }

    private ITopoPoint CreateTopoPoint(XYZ point)
    {
        return _topoPointsFactory.GetTopoPoint(_doc, point, true);
    }

    private void ResetShapeFreePoint()
    {
        _freePointDirectShape.SetShape(new List<GeometryObject>());
    }

    /// <summary>
    /// Null-safe: an unset shape counts as invalid.
    /// </summary>
    private bool IsLastFreePointValid()
    {
        return _freePointDirectShape?.IsValidObject ?? false;
    }

    /// <summary>
    /// An invalid id, or an id whose element is gone or no longer valid, gives false.
    /// </summary>
    private bool IsIdValid(ElementId id)
    {
        if (id.Equals(ElementId.InvalidElementId))
        {
            return false;
        }

        var elem = _doc.GetElement(id);

        return elem?.IsValidObject ?? false;
    }
}
