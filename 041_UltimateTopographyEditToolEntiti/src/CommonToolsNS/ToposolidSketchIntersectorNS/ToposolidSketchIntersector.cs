/*
 * Finds where sketch boundaries cross other curves and clips crease lines to the inside of a
 * sketch. The sketch loops are moved down to just below the lowest point of the curves being
 * tested. They are then extruded into a solid tall enough to span those curves. The solid's
 * non-horizontal faces act as cutting walls. R-trees from the rectangle creator limit each
 * face–curve test to candidates whose bounding rectangles overlap. The crease path runs from
 * intersection points per crease, to split segments, to a filter that keeps segments inside the
 * sketch, to Revit lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS.PointsAlignerNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidSketchIntersectorNS;

/// <summary>
/// Holds per-call state in two fields, so one instance should serve one computation at a time.
/// </summary>
internal class ToposolidSketchIntersector:IToposolidSketchIntersector
{
    private readonly IRectangleCreator _rectangleCreator;
    private readonly IPropertiesManager _propertiesManager;
    private readonly IPointsAligner _pointsAligner;
    private readonly IRTreeXYZComparer _rTreeXyzComparer;
    
    /// <summary>
    /// Copied from the current properties at the start of the reference-geometry overload, and read
    /// later in that same call by AreAdditionalPointsNeeded.
    /// </summary>
    private int _curveEdgeConditions;
    /// <summary>
    /// Set during the reference-geometry overload and read by ElevateMidPoints when extra arc
    /// points are projected onto the terrain.
    /// </summary>
    private IList<Face> _topFaces;

    public ToposolidSketchIntersector(IRectangleCreator rectangleCreator,
                                      IPropertiesManager propertiesManager,
                                      IPointsAligner pointsAligner,
                                      IRTreeXYZComparer rTreeXyzComparer)
    {
        _rectangleCreator = rectangleCreator;
        _propertiesManager = propertiesManager;
        _pointsAligner = pointsAligner;
        _rTreeXyzComparer = rTreeXyzComparer;
    }

    public IList<XYZ> GetIntersectionPoints(ReferenceGeometry referenceGeometry)
    {
        var sketchCurves = referenceGeometry.CurveEdges;
        var curveLoops = referenceGeometry.SketchLoops;

        // Both the edges and the loops are needed: the edges give the height range and are the
        // curves being cut, and the loops form the cutting solid.
        if (sketchCurves.Any() == false || curveLoops.Any() == false)
            return new List<XYZ>();

        _curveEdgeConditions = _propertiesManager.GetCurrentProperties().CurveEdgeCondition;
        // Example: tessellated edge heights of 10 to 14 give min 9 and max 15, so the extrusion is
        // 6 high and fully encloses every edge.
        var (minElevation, maxElevation) = GetMinMaxElevationFromCurves(sketchCurves);
        // The loops must start at min elevation because the extrusion grows only upward along
        // BasisZ.
        var transformedCurveLoops = MoveToMinElevation(curveLoops,
                                                       minElevation);
        var solid = CreateSolid(transformedCurveLoops,
                                maxElevation - minElevation);
        _topFaces = referenceGeometry.TopFaces;

        // Horizontal caps are dropped, so only the side walls produced from the sketch outline can
        // yield crossing points.
        var faces = GetVerticalFaces(solid);
                
        var tree = _rectangleCreator.GetTree(sketchCurves,
                                             0.75);
        // Each wall face is tested only against the curves the tree returns for its rectangle. The
        // final ToList forces evaluation while _topFaces and _curveEdgeConditions still hold this
        // call's values.
        return faces.SelectMany(x =>
                                     IntersectFaceWithCurves(x,
                                                             tree))
                    .ToList();
    }
    (double min, double max) GetMinMaxElevationFromCurves(IList<Curve> edgeCurves)
    {
        // Tessellation makes curved edges count their interior heights, not just their endpoints.
        // A list with no points would make Min throw; the callers shown check for emptiness before
        // calling.
        var xyzList = edgeCurves.SelectMany(s => s.Tessellate()).ToList();
        var min = xyzList.Min(s => s.Z) - 1;
        var max = xyzList.Max(s => s.Z) + 1;

        return (min, max);
    }

    /// <summary>
    /// Returns one list per input curve, in input order, so that index i matches curves[i].
    /// SplitCreasesByInterPoints relies on this.
    /// </summary>
    public IList<IList<XYZ>> GetIntersectionPoints(IList<CurveLoop> sketchCurveLoops,
                                                   IList<Curve> curves)
    {
        if (curves.Any() == false)
            return new List<IList<XYZ>>();

        var (minElevation, maxElevation) = GetMinMaxElevationFromCurves(curves);
        var transformedSketchCurveLoops = MoveToMinElevation(sketchCurveLoops,
                                                             minElevation);
        var solid = CreateSolid(transformedSketchCurveLoops,
                                maxElevation - minElevation);
        var faces = GetVerticalFaces(solid);
        var tree = _rectangleCreator.GetTree(faces);

        // Unlike the other overload, this one indexes the faces in the tree and queries it with
        // each curve. It never reads the two state fields.
        return curves.Select(x => IntersectCurveWithFaces(x,
                                                          tree))
                                .ToList();
    }
    
    /// <summary>
    /// Обработчик перегиба
    /// </summary>
    public IList<Line> SplitLinesAndGetPartsInsideCurves(IList<Line> creases,
                                                         IList<Curve> sketchCurves)
    {
        // Groups that CurveLoop.Create rejects become null, and open loops cannot be extruded;
        // both are filtered out here.
        var curveLoops = sketchCurves.OrderCurves2()
                                     .Select(CreateCurveLoop)
                                     .Where(IsValidCurveLoop)
                                     .ToList();

        // Without a closed loop there is no solid to cut with, so the creases are returned
        // unsplit.
        if (curveLoops.Any() == false)
            return creases;
       
        var interPoints = GetIntersectionPoints(curveLoops, 
                                                creases.Cast<Curve>().ToList());
        var splitCreases = SplitCreasesByInterPoints(creases,
                                                     interPoints);
        // Pieces are tested against the raw sketch curves, not the loops, through an R-tree of
        // those curves.
        var creasesInsideSketch =
            GetCreasesInsideSketch(splitCreases,
                                   sketchCurves);
        return CreateLinesFromPairsOfPoints(creasesInsideSketch);
    }

    private IList<Line> CreateLinesFromPairsOfPoints(IList<(XYZ, XYZ)> pairs)
    {
        var lines = pairs.Select(CreateLineFromPairOfPoints)
                         .Where(x => x != null)
                         .ToList();
        return lines;
    }

    private Line CreateLineFromPairOfPoints((XYZ, XYZ) pair)
    {
        // Pieces shorter than 0.0328084 become null and are removed by the caller, so nearly
        // coincident split points yield no line.
        return pair.Item1.DistanceTo(pair.Item2) < 0.0328084
                   ? null
                   : Line.CreateBound(pair.Item1,
                                      pair.Item2);
    }

    private IList<(XYZ, XYZ)> GetCreasesInsideSketch(IList<(XYZ, XYZ)> splitCreases,
                                                     IList<Curve> sketchCurves)
    {
        var rTree = _rectangleCreator.GetTree(sketchCurves,
                                              0.75);
        // Uses the height of the first tessellated point of the first sketch curve, or 0 if there
        // are no curves.
        var elevation = sketchCurves.FirstOrDefault()?.Tessellate().FirstOrDefault()?.Z ?? 0;

        return splitCreases.Where(x => IsPairInsideSketch(x,
                                                          rTree,
                                                          elevation))
                           .ToList();
    }

    private bool IsPairInsideSketch((XYZ, XYZ) pair,
                                    RTree<Curve> rTree,
                                    double elevation)
    {
        // The crease is split at every boundary crossing, so each piece lies on one side of the
        // boundary. Its midpoint, moved to sketch height, decides for the whole piece.
        return ((pair.Item1 + pair.Item2) * 0.5).SetElevation(elevation).IsPointInsideBoundaries(rTree);
    }

    /// <summary>
    /// Перегиб
    /// </summary>
    private IList<(XYZ,XYZ)> SplitCreasesByInterPoints(IList<Line> creases,
                                                       IList<IList<XYZ>> interPoints)
    {
        // The index passed by SelectMany pairs each crease with its own intersection list from
        // GetIntersectionPoints.
        return creases.SelectMany((s, index) => SplitCreaseByInterPoints(s,
                                                                         interPoints[index]))
                      .ToList();
    }
    
    private IList<(XYZ, XYZ)> SplitCreaseByInterPoints(Line line, IList<XYZ> interPoints)
    {
        // Both endpoints are added, so the outer pieces reach the crease ends. Sorting by
        // projected parameter puts the points in order along the line.
        var points = Enumerable.Range(0, 2)
                               .Select(line.GetEndPoint)
                               .Concat(interPoints)
                               .OrderBy(x => line.Project(x).Parameter)
                               .ToList();
        // Points closer than 3.28084/2 are merged, so a crossing right next to an endpoint does
        // not leave a sliver piece.
        var distinct = _rTreeXyzComparer.InitialiseAndDistinct(points,
                                                                     3.28084/2,
                                                                     false);

        var pairs = new List<(XYZ, XYZ)>();

        // Consecutive points form pieces. For example, start, two crossings and end give three
        // pairs, and fewer than two distinct points give none.
        for (var i = 0; i < distinct.Count - 1; i++)
        {
            pairs.Add((distinct[i],
                       distinct[i + 1]));
        }

        return pairs;
    }

    private bool IsValidCurveLoop(CurveLoop curveLoop)
    {
        return curveLoop != null && curveLoop.IsOpen() == false;
    }

    private CurveLoop CreateCurveLoop(IList<Curve> curves)
    {
        // CurveLoop.Create throws when the curves are not contiguous; that case becomes null.
        try
        {
            return CurveLoop.Create(curves);
        }
        catch
        {
            return null;
        }
    }
    
    private IList<XYZ> IntersectCurveWithFaces(Curve curve, RTree<Face> tree)
    {
        var rectangle = _rectangleCreator.GetRectangle(curve);

        return tree.Intersects(rectangle)
                   .SelectMany(x => IntersectFaceWithCurve(x,
                                                           curve))
                   .ToList();
    }

    private IList<Face> GetVerticalFaces(Solid solid)
    {
        // Faces that are not planar, such as the curved walls extruded from arcs, always count as
        // non-horizontal and are kept.
        return solid.Faces.Cast<Face>()
                    .Where(x => IsHorizontal(x) == false)
                    .ToList();
    }

    private bool IsHorizontal(Face face)
    {
        return face is PlanarFace plane 
               && (plane.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ) 
                   || plane.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ.Negate()));
    }

    private IEnumerable<XYZ> IntersectFaceWithCurves(Face face, RTree<Curve> curvesTree)
    {
        var rectangle = _rectangleCreator.GetRectangle(new List<Face> { face });

        // The face's rectangle narrows the set of curves tested before the exact Face.Intersect
        // call.
        var curves = curvesTree.Intersects(rectangle)
                               .SelectMany(s => IntersectFaceWithCurve(face,
                                                                       s))
                               .ToList();

        // Extra points are added only for faces that have an arc edge and only when the edge
        // condition is not 1.
        return AreAdditionalPointsNeeded(face) == false
                   ? curves
                   : AddAdditionalMidPoints(face,
                                            curves);
    }

    private IEnumerable<XYZ> AddAdditionalMidPoints(Face face,
                                                    List<XYZ> points)
    {
        // Takes the first arc edge of the face; without one the points are returned unchanged.
        var arc = GetArc(face);

        if (arc == null)
            return points;

        // Each crossing becomes a parameter on the arc. The sorted list, bounded below, splits the
        // arc into spans.
        var distances = points.Select(s => GetDistanceFromArcStart(arc,
                                                          s))
                              .OrderBy(x => x)
                              .ToList();;

        // Adds the arc's end parameter last and its start parameter first, so the spans cover the
        // whole arc.
        distances.Add(arc.GetEndParameter(1));
        distances.Insert(0,
                         arc.GetEndParameter(0));

        // Parameters within 0.75 of each other count as one. For example, 0, 0.5, 3 and 6 become
        // 0, 3 and 6.
        var distinct = distances.Distinct(new DoubleComparer(0.75)).ToList();
       
        var midPointsDistances = new List<double>();

        // Continuing that example, the midpoints are 1.5 and 4.5, one for each span.
        for (int i = 0; i < distinct.Count - 1; i++)
            midPointsDistances.Add((distinct[i] + distinct[i + 1]) * 0.5);
        
        // Evaluate with false reads the value as a raw parameter, matching how the distances were
        // obtained from Project and GetEndParameter.
        var flatMidPoints = midPointsDistances.Select(s => arc.Evaluate(s, false)).ToList();
        var elevatedMidPoints = ElevateMidPoints(flatMidPoints);

        return points.Concat(elevatedMidPoints);
    }

    private double GetDistanceFromArcStart(Curve arc, XYZ point)
    {
        try
        {
            // Project finds the nearest point on the arc, so a crossing at another height still
            // maps to a parameter.
            return arc.Project(point).Parameter;
        }
        catch
        {
            // Falls back to the arc's start parameter if projection throws.
            return arc.GetEndParameter(0);
        }
    }

    private IList<XYZ> ElevateMidPoints(List<XYZ> flatMidPoints)
    {
        // Align returns one nullable elevation per input point, by index, measured against the top
        // faces stored earlier.
        IList<double?> elevations = _pointsAligner.Align(flatMidPoints,
                                                         _topFaces);
        var indexes = elevations.Select((s, index) => (s, index))
                                .Where(x => x.s.HasValue)
                                .Select(s => s.index)
                                .ToList();
        // Points whose elevation is null are dropped, and the others take that elevation.
        return flatMidPoints.Select((s, index) => (s, index))
                            .Where(x => indexes.Contains(x.index))
                            .Select(s => s.s.SetElevation(elevations[s.index].Value))
                            .ToList();
    }

    private Curve GetArc(Face face)
    {
        // Reads arcs from the face's boundary loops. For an extruded face these lie on its top or
        // bottom edge.
        return face.GetEdgesAsCurveLoops()
                   .SelectMany(s => s.ToList())
                   .FirstOrDefault(x => x is Arc) as Arc;

    }

    private bool AreAdditionalPointsNeeded(Face face)
    {
        return _curveEdgeConditions != 1
               && face.GetEdgesAsCurveLoops()
                      .SelectMany(s => s.ToList())
                      .Any(x => x is Arc);
    }
    private IList<CurveLoop> MoveToMinElevation(IList<CurveLoop> curveLoops, double minElevation)
    {
        // Moves every loop by the same offset, using the start of the first loop's first curve as
        // the reference height, or 0 if there is none.
        var oldElevation = curveLoops.FirstOrDefault()?.FirstOrDefault()?.GetEndPoint(0).Z;

        var transform = Transform.CreateTranslation((minElevation - oldElevation.GetValueOrDefault()) * XYZ.BasisZ);
        return curveLoops.Select(s => CurveLoop.CreateViaTransform(s,
                                                                   transform))
                         .ToList();
    }
     
    private Solid CreateSolid(IList<CurveLoop> curveLoops, double height)
    {
        // The solid spans from the moved loops up to the max elevation.
        return GeometryCreationUtilities.CreateExtrusionGeometry(curveLoops,
                                                                 XYZ.BasisZ,
                                                                 height);
    }
    
    private IList<XYZ> IntersectFaceWithCurve(Face face,
                                              Curve curve)
    {
        var comparisionResult = face.Intersect(curve,
                                               out var intersection);

        // Any result other than Overlap means no crossing points, so an empty list is returned.
        if (comparisionResult.Equals(SetComparisonResult.Overlap) == false)
            return new List<XYZ>();

        var endPoints = Enumerable.Range(0, 2).Select(curve.GetEndPoint).ToList();

        // Crossings within 0.0328084 of either end of the curve are dropped, so touching at an
        // endpoint does not count as a crossing.
        return intersection.Cast<IntersectionResult>()
                           .Select(s => s.XYZPoint)
                           .Where(x => endPoints.All(y => y.DistanceTo(x) > 0.0328084))
                           .ToList();
    }
}
