/*
 * Edits the sketch that outlines a Revit Toposolid. LoadToposolid must run first: it stores the
 * toposolid's Sketch, and every later read of sketch curves or sketch depth goes through that
 * field. Input points are flattened to the Z of the sketch plane's origin. Points close to an
 * existing sketch curve cause that curve to be redrawn, and the other points become small circles.
 * Curves or loops built elsewhere are shifted to the sketch depth, matched against the current
 * curve elements by the curve-set matcher, and then handed to the toposolid manager's
 * ModifySketch.
 */
using UltimateTopographyEditTool.GlobalNS;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonTools.SkecthStructure;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonTools.XYZComparer;
using UltimateTopographyEditTool.Entities.CommonTools.ToposolidSketchManager;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidSketchManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names


internal sealed partial class ToposolidSketchEditor : ITopoSurfaceEditor
{
    private readonly ISketchConverter _sketchConverter;
    private IToposolidSketchManager _toposolidManager;
    private readonly IVolumeCalculator _volumeCalculator;
    private readonly IProfileEditor _profileEditor;
    private readonly ISegmentManager _segmentManager;
    private readonly ICurveSetMatcher _curveSetMatcher;
    private readonly IRTreeXYZComparer _xyzComparer;
    /// <summary>
    /// Set by LoadToposolid and read on every call; each call rebuilds loops from it, so results
    /// always reflect the sketch's current curves.
    /// </summary>
    private Sketch _sketch;
    private Document _doc;
    /// <summary>
    /// A gap between a path's end and start that is shorter than this makes
    /// CreateCurveLoopFromSketchAndXYZCollection return null.
    /// </summary>
    private double _arrowHeadToposoidDistance;
    private IGeometryHost _geometryHost;

    public ToposolidSketchEditor
        (ISketchConverter sketchConverter
        , IToposolidSketchManager toposolidManager
        , IVolumeCalculator volumeCalculator
        , IProfileEditor profileEditor
        , ISegmentManager segmentManager
        , ICurveSetMatcher curveSetMatcher
        , IRTreeXYZComparer xyzComparer
            )
    {
        _sketchConverter = sketchConverter;
        _toposolidManager = toposolidManager;
        _volumeCalculator = volumeCalculator;
        _profileEditor = profileEditor;
        _segmentManager = segmentManager;
        _curveSetMatcher = curveSetMatcher;
        _xyzComparer = xyzComparer;
        // The editor passes itself to the volume calculator while it is still being constructed,
        // before any toposolid is loaded.
        _volumeCalculator.ApplyResultOptions(this);
    }

    public void LoadToposolid(Toposolid toposolid)
    {
        // A null toposolid leaves all state unchanged.
        if (toposolid == null)
            return;
        InitialiseSketch(toposolid);
        var sketchId = toposolid.SketchId;
        // The `as` cast leaves _sketch null if the element is not a Sketch.
        _sketch = toposolid.Document.GetElement(sketchId) as Sketch;
        _toposolidManager.Init(toposolid);
    }

    private double GetSketchDepth()
    {
        // One height for the whole sketch: every projected point and shifted curve uses this Z.
        return _sketch.SketchPlane.GetPlane().Origin.Z;
    }

    public XYZ FlattenToPlane(XYZ xyz)
    {
        var depth = GetSketchDepth();
        return new XYZ(xyz.X, xyz.Y, depth);
    }

    /// <summary>
    /// Returns null when the converter yields no loops.
    /// </summary>
    public Boundary GetFirstLoop()
    {
        var sketchCurveList = GetSketchCurves(_sketch);
        var curveLoopList = GetCurveLoopFromToposolidSkecth(sketchCurveList);
        var projectCurveLoop = curveLoopList.FirstOrDefault();
        return projectCurveLoop;
    }

    private IList<SketchCurve> GetSketchCurves(Sketch sketch)
    {
        // Sketch members that are not CurveElements, such as the sketch plane, are dropped.
        return
                sketch.GetAllElements()
                      .Select(_doc.GetElement)
                      .Where(element => element is CurveElement)
                      .Cast<CurveElement>()
                      .Select(curveElement => new SketchCurve(curveElement))
                      .ToList();
    }

    private IList<Boundary> GetCurveLoopFromToposolidSkecth(IList<SketchCurve> sketchCurveList)
    {
        return _sketchConverter.ConvertSketchCurves(_doc, sketchCurveList);
    }

    public void ApplyLoop(Boundary curveLoopResult)
    {
        // Existing curves that are valid and whose element ids are absent from the result loop are
        // the ones ModifySketch replaces. For example, with sketch curves A, B and C and a result
        // holding A plus new curves, the ids of B and C are passed.
        var sketchCurves = GetFirstLoop().GetSketchCurves();
        var curveLoopSketchCurves = curveLoopResult.GetSketchCurves().ToList();
        var idWoToModifyWithReference = GetIdWoModifyWithReference(sketchCurves, curveLoopSketchCurves);
        var curves = GetCurvesFromSketchCurveLoop(curveLoopSketchCurves);
        _toposolidManager.ModifySketch(idWoToModifyWithReference, curves);
    }

    public void ApplyCurveLoop(CurveLoop curveLoopResult)
    {
        // Same path as ApplyCurves, starting from a CurveLoop: shift to sketch depth, match, then
        // modify.
        var sketchCurveElements = GetSketchCurves(_sketch).Select(m => m.CurveElement).ToList();
        var curveToModify = curveLoopResult.ToList();
        var depth = GetSceneCurveDepth();
        var idWoToModifyWithReference2 = GetCurvesAdjustedWithSketchDepth(curveToModify, depth);
        var r = _curveSetMatcher.AreCurvesMatching(sketchCurveElements, idWoToModifyWithReference2);
        var idWoToModifyWithReference = r.Item1;
        var curves = r.Item2;
        _toposolidManager.ModifySketch(idWoToModifyWithReference, curves);

    }

    public void CreateCirclesWithPointList(IList<XYZ> arc)
    {
        if (!arc.Any())
            return;

        // Allow each iteration over the tail of the projectArcXYZList to be ran without recursion
        var arcList = new List<XYZ>(arc);
        // Each pass circles one tolerance-distinct set of points and removes it; points merged as
        // near-duplicates stay behind for a later pass. The loop relies on Except removing the
        // returned points from arcList.
        while (!CollectionHelper.IsNullOrEmpty(arcList))
        {
            var arcListWithoutDuplicates = _xyzComparer.InitialiseAndDistinct(arcList, 0.005511811023622047, true);
            var arcListZAdjusted = GetZAdjustedXYZ(arcListWithoutDuplicates);
            AddCirclesFromXYZList(arcListZAdjusted);
            arcList = arcList.Except(arcListWithoutDuplicates).ToList();
        }
    }

    public Boundary CreateCurveLoopFromSketchAndXYZCollection(IList<XYZ> xyzList)
    {
        var curveLoop = GetFirstLoop();
        // Profile points are added to the loop first, so they become vertices of the tessellation
        // searched below.
        var profilePoints = GetProfilePoints();
        curveLoop.AddPoints(profilePoints);
        foreach (var xyz in xyzList)
        {
            var arcXYZ = GetProjectedXYZ(xyz);
            curveLoop.SplitAt(arcXYZ);
            // The loop is split at the point before tessellating, so the projected point appears
            // among the vertices when it lies on the loop.
            var loopPoints = curveLoop.GetTessellatedPoints(LoopDirection.CounterClockwise);
            var matchingPoint = loopPoints.FirstOrDefault(loopPoint => IsSamePoint(loopPoint, arcXYZ));
            // Points that do not land on a vertex are skipped and leave the loop as it is.
            if (matchingPoint == null)
                continue;

            var index = loopPoints.IndexOf(matchingPoint);
            // Neighbours wrap around: with 5 points, index 4 has next index 0, and index 0 has
            // previous index 4.
            var nextIndex = index == loopPoints.Count - 1 ? 0 : index + 1;
            var previousIndex = index == 0 ? loopPoints.Count - 1 : index - 1;
            var nextPoint = loopPoints[nextIndex];
            var previousPoint = loopPoints[previousIndex];
            curveLoop.SplitAtEndpoints(previousPoint, nextPoint);
            // Item2 is the path between the two neighbours that is kept and then closed by a
            // straight line back to its start.
            var pathCurves = curveLoop.GetPathsBetween(previousPoint, nextPoint).Item2;
            var pathEndPoint = pathCurves.Last().Curve.GetEndPoint(1);
            var pathStartPoint = pathCurves.First().Curve.GetEndPoint(0);

            if (pathEndPoint.DistanceTo(pathStartPoint) < _arrowHeadToposoidDistance)
            {
                // Returns null for the whole call, discarding any loop built for earlier points.
                return null;
            }
            var lineFromEndToStart = Line.CreateBound(pathEndPoint, pathStartPoint);
            // Checks whether the closing chord crosses the path somewhere other than its own
            // endpoints.
            var indexOfIntersection = GetIntersectionBetweenLineAndSketchCurveList(lineFromEndToStart, pathCurves);
            if (indexOfIntersection == null)
            {
                var newCheminListAdjustedToExtremities = pathCurves
                                              .Append(new SketchCurve(lineFromEndToStart))
                                              .ToList();
                curveLoop = new Boundary(_doc, newCheminListAdjustedToExtremities);
            }
            else
            {
                // When it crosses, the loop is cut at the nearest crossing, and the part from
                // there to the path end is closed with its own chord. Each iteration replaces
                // curveLoop, so the next point works on the reduced loop.
                curveLoop.SplitAt(indexOfIntersection);
                var semiCircleListProjected = curveLoop.GetPathsBetween(indexOfIntersection, pathEndPoint).Item1;
                var topSemiCircleEndPoint = semiCircleListProjected.Last().Curve.GetEndPoint(1);
                var topSemiCircleStart = semiCircleListProjected.First().Curve.GetEndPoint(0);
                var closedLine = Line.CreateBound(topSemiCircleEndPoint, topSemiCircleStart);
                var semiCircleListProjectedWithBase = semiCircleListProjected.Append(new SketchCurve(closedLine)).ToList();
                curveLoop = new Boundary(_doc, semiCircleListProjectedWithBase);
            }
        }
        return curveLoop;
    }

    private IList<XYZ> GetProfilePoints()
    {
        // Surface points sampled at the managed segments, flattened to sketch depth.
        return _profileEditor.GetSurface()
                             .GetPoints(_segmentManager.GetSegments())
                             .Select(GetProfilePointXYZ)
                             .ToList();
    }

    private XYZ GetIntersectionBetweenLineAndSketchCurveList(Line line, IList<SketchCurve> sketchCurves)
    {
        var intersectionPoints = sketchCurves.SelectMany(sketchCurve => GetIntersectionPoints(sketchCurve, line))
                                             .ToList();
        // Null means the line crosses no curve.
        if (CollectionHelper.IsNullOrEmpty(intersectionPoints))
            return null;
        var endPoints = Enumerable.Range(0, 2).Select(line.GetEndPoint).ToList();
        // Crossings at either end of the line are excluded; the crossing nearest along the line
        // wins, or null if only endpoints were hit.
        return intersectionPoints.Where(xyz => IsNotEndPoint(xyz, endPoints))
                                 .OrderBy(xyz => GetDistanceAlongLine(line, xyz))
                                 .FirstOrDefault();
    }

    public double GetSceneCurveDepth()
    {
        return GetSketchDepth();
    }

    public IList<XYZ> GetXYZFromCurveElementList(IList<XYZ> pXYZs)
    {
        var sketchCurves = GetSketchCurves(_sketch);
        // Keeps only points that IsEndPointInsceneCurve accepts against the current sketch curves.
        return pXYZs.Where(xyz => IsEndPointInsceneCurve(xyz, sketchCurves))
                  .ToList();
    }

    public IList<(XYZ pXYZ, SketchCurve sketchCurveArray)> GetIntersectionBetweenPointListAndSceneCurve(IList<XYZ> pXYZList)
    {
        var sceneCurves = GetSketchCurves(_sketch);
        // The tuple keeps the original, unprojected point, while the search uses its projection;
        // points with no curve in range are dropped.
        return
                pXYZList.Select(pXYZ => (pXYZ, GetIntersectionBetweenXYZAndCurveList(GetProjectedXYZ(pXYZ), sceneCurves)))
                      .Where(m => m.Item2 != default)
                      .ToList();
    }

    private SketchCurve GetIntersectionBetweenXYZAndCurveList(XYZ pXYZ, IList<SketchCurve> sceneCurveArray)
    {
        return
                sceneCurveArray.Select(curveElementPair => (curveElementPair, distanceFromPoint: curveElementPair.DistanceTo(pXYZ)))
                               .Where(IsWithinRange)
                               .OrderBy(m => m.distanceFromPoint)
                               .FirstOrDefault().curveElementPair;

    }

    public void SetPoints(IList<XYZ> projectPointXYZList)
    {
        // Points near a sketch curve cause that curve to be redrawn; all other points become
        // circles, which are created before the redraw.
        var intersectionBetweenPointListAndSceneCurveProjected = GetIntersectionBetweenPointListAndSceneCurve(projectPointXYZList);
        var intersectionBetweenPointListAndSceneCurveNotProjected = projectPointXYZList
                .Except(intersectionBetweenPointListAndSceneCurveProjected
                        .Select(intersectionBetweenPointListAndSceneCurveProjectedPair => intersectionBetweenPointListAndSceneCurveProjectedPair.pXYZ));
        CreateCirclesWithPointList(intersectionBetweenPointListAndSceneCurveNotProjected.ToList());
        RedrawCurveArrayList(intersectionBetweenPointListAndSceneCurveProjected);
    }

    private void RedrawCurveArrayList(IList<(XYZ pXYZ, SketchCurve sketchCurveArray)> projectPointMidPointAndCurveArrayList)
    {
        if (!projectPointMidPointAndCurveArrayList.Any())
            return;
        var curveArrayIdList =
                projectPointMidPointAndCurveArrayList
                        .Select(m => m.sketchCurveArray)
                        .ToHashSet()
                        .Select(projectPointMidPointAndCurveArray => projectPointMidPointAndCurveArray.CurveElement.Id)
                        .ToList();
        _toposolidManager.RedrawCurves(curveArrayIdList);
    }

    public Boundary DivideCurveLoopIntoTwoMidPoints(IList<XYZ> points, double v)
    {
        return _volumeCalculator.CalculateVolume(_doc, points, v);
    }

    public double GetDistanceBetweenProjectPointAndSceneCurveMidPoint(IList<XYZ> pXYZ)
    {
        var curveLoop = GetFirstLoop();
        var corners = curveLoop.GetCorners();
        // Smallest distance from any projected point to any loop corner's start point;
        // Enumerable.Min throws if pXYZ is empty.
        return pXYZ.Select(GetProjectedXYZ)
                   .Min(xyz => corners.Min(corner => corner.GetStartPoint().DistanceTo(xyz)));
    }

    public IList<XYZ> SortPointsByDistance(IList<XYZ> pXYZ)
    {
        var curveLoop = GetFirstLoop();
        var corners = curveLoop.GetCorners();
        return
                pXYZ.OrderBy(xyz => corners.Min(corner => corner.GetStartPoint().DistanceTo(GetProjectedXYZ(xyz))))
              .ToList();
    }

    public bool IsPointInSketch(XYZ xyz)
    {
        var projectArcXYZ = GetProjectedXYZ(xyz);
        // True only when the flattened point lies on the first loop, not merely inside it.
        return GetFirstLoop().IsOnBoundary(projectArcXYZ);

    }

    public IList<CurveElement> GetSketchCurveElements()
    {
        return
        _sketch.GetAllElements()
               .Select(_doc.GetElement)
               .Where(element => element is CurveElement)
               .Cast<CurveElement>()
               .ToList();
    }

    public void ApplyCurves(IList<Curve> curveList)
    {
        var curveElementList = GetSketchCurveElements();
        var sceneCurveDepth = GetSceneCurveDepth();
        var adjustedCurveList = GetCurvesAdjustedWithSketchDepth(curveList, sceneCurveDepth);
        // The matcher returns the element ids to replace and the curves to write, which go
        // straight to ModifySketch.
        var (elementIdList, curveListToStackConsideringArrow) = _curveSetMatcher.AreCurvesMatching(curveElementList, adjustedCurveList);
        _toposolidManager.ModifySketch(elementIdList, curveListToStackConsideringArrow);
    }

    private IList<Curve> GetCurvesAdjustedWithSketchDepth(IList<Curve> curveList, double sceneCurveDepth)
    {
        if (!curveList.Any())
            return curveList;
        // The offset comes from the first tessellated point of the first curve only. Every curve
        // moves by that same amount, so curves at other heights keep their relative offsets.
        // Example: sketch depth 10 and first point Z 12.5 give a translation of -2.5 along Z.
        var firstCurveDepth = curveList.FirstOrDefault()
                                       .Tessellate()
                                       .FirstOrDefault()
                                       .Z;
        var curveDepthDifferenceFromSceneCurveDepth = sceneCurveDepth - firstCurveDepth;
        var transform = Transform.CreateTranslation(XYZ.BasisZ * curveDepthDifferenceFromSceneCurveDepth);
        return curveList.Select(curve => curve.CreateTransformed(transform))
                                      .ToList();
    }

    private void AddCirclesFromXYZList(IList<XYZ> AddedArcXYZWoDuplicatesList)
    {
        var planeCurveCircleLoop = GetPlaneCurveLoopFromArc(AddedArcXYZWoDuplicatesList);
        // Circles the manager reports as inside go to AddAndRemove; the rest are added with sketch
        // extension.
        var publicCurveToDisplay = GetInsideCurvesFromCurveLoop(planeCurveCircleLoop);
        _toposolidManager.AddAndRemove(publicCurveToDisplay);
        // Except works on the same Curve instances created above, so it leaves exactly the circles
        // not reported as inside.
        var arcXYZToDiscard = planeCurveCircleLoop.Except(publicCurveToDisplay).ToList();
        AddCirclesToSketchWithExtension(arcXYZToDiscard);

    }

    private void AddCirclesToSketchWithExtension(List<Curve> arcXYZToDiscard)
    {
        // Nothing is sent to the manager when every circle was inside.
        if (CollectionHelper.IsNullOrEmpty(arcXYZToDiscard))
            return;
        _toposolidManager.AddAndRemoveCirclesWithSkecthExtension(1d, arcXYZToDiscard);
    }

    private IList<Curve> GetInsideCurvesFromCurveLoop(IList<Curve> arcPlaneCurveLoop)
    {
        return _toposolidManager.GetInsideCurves(arcPlaneCurveLoop);
    }

    private IList<Curve> GetPlaneCurveLoopFromArc(IList<XYZ> AddedArcXYZWoDuplicatesList)
    {
        return AddedArcXYZWoDuplicatesList.Select(CreateCircleCurve).ToList();
    }

    private Curve CreateCircleCurve(XYZ arcXYZ)
    {
        // A full circle, from 0 to 2π, in the XY plane at sketch depth, with a fixed small radius.
        return Arc.Create(GetProjectedXYZ(arcXYZ), 0.0026246719160104987, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
    }

    private IList<XYZ> GetZAdjustedXYZ(IList<XYZ> IXYZList)
    {
        return IXYZList.Select(GetProjectedXYZ)
            .ToList();
    }

    private XYZ GetProjectedXYZ(XYZ xYZ)
    {
        var depth = GetSketchDepth();
        return new XYZ(xYZ.X, xYZ.Y, depth);
    }

    private IList<Curve> GetCurvesFromSketchCurveLoop(List<SketchCurve> curveLoopSketchCurves)
    {
        // Sketch curves without geometry (per HasCurveGeometry) are not written.
        return curveLoopSketchCurves.Where(HasCurveGeometry).Select(m => m.Curve).ToList();
    }

    private IList<ElementId> GetIdWoModifyWithReference(IList<SketchCurve> sketchCurves, IList<SketchCurve> curveLoopSketchCurves)
    {
        var sketchCurvesElementId = curveLoopSketchCurves.Select(m => m.CurveElement.Id)
            .ToList();
        // Only curves passing IsValidCurve can be selected for replacement.
        return sketchCurves.Where(IsValidCurve)
            .Where(m => !sketchCurvesElementId.Contains(m.CurveElement.Id))
            .Select(m => m.CurveElement.Id)
            .ToList();
    }

    private XYZ GetProfilePointXYZ(IProfilePoint profilePoint)
    {
        return GetProjectedXYZ(profilePoint.GetPoint());
    }
}
