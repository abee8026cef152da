/*
 * Measures one Revit wall's top faces against its location line to find where the faces' edges
 * cross that line, and turns those crossings into bounded path curves with end heights. The
 * constructor reads the location curve, the top faces and the elements joined at each end. It then
 * runs four steps in a fixed order: find crossing parameters, drop edges that intersect one
 * another, refine the parameters against the unbound curve, and sort them. GetJoinEdgesParameters
 * matches the sorted list against the joined walls' own entries in the shared RailingWalls list,
 * and GetFaceSortedPoints samples the top-face loops along vertical lines at each parameter.
 * GetPathCurves turns FacePoints into curves, moving join ends to the highest top-face point above
 * the wall's end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PasteRailing.Geometry;

namespace PasteRailing.MainLogic;

internal class WallMetering
{
    /// <summary>
    /// Shared collection whose WallMeteringList is searched for the walls joined at each end, so
    /// those entries must exist before GetJoinEdgesParameters or GetPathCurves runs.
    /// </summary>
    public RailingWalls railingWalls;
    /// <summary>
    /// Element id as a long, compared against the JoinedElementIds lists when looking up other
    /// walls.
    /// </summary>
    public long id;
    public ElementId elementId;
    public Wall wall;
    public Curve localCurve;
    public Curve localCurveInZero;
    /// <summary>
    /// Unbound copy of the translated curve, so intersections are found beyond the wall's own ends,
    /// and GetPathCurves can clone it and bind it at any pair of parameters.
    /// </summary>
    public Curve unboundLocalCurveInZero;
    public List<Face> topFaces;
    /// <summary>
    /// Ids of elements joined at location end 0 (end 1 below), with this wall's own id removed.
    /// </summary>
    public List<long> JoinedElementIdsOnEnd0 = new();
    public List<long> JoinedElementIdsOnEnd1 = new();
    /// <summary>
    /// Each entry pairs a parameter on the wall's curve with the top-face edge that crosses it;
    /// after construction the list is sorted by ascending parameter.
    /// </summary>
    public List<(double param, Curve crossEdge)> CrossEdgesParameters = new();
    /// <summary>
    /// ReplaceJoin compares path end parameters with these lists by exact double equality, so
    /// entries must be the very values stored in CrossEdgesParameters.
    /// </summary>
    public List<double> Join0_parametersEdges = new();
    public List<double> Join1_parametersEdges = new();

    /// <summary>
    /// Read by GetPathCurves; each entry holds the flag and the ordered points of one top-face
    /// loop, in the shape GetFaceSortedPoints returns.
    /// </summary>
    public List<(
        bool face, List<(double param, XYZ point)> satisfyingPoints
        )>
        FacePoints = new();

    public List<Curve> PathCurves = new();

    /// <summary>
    /// Start point, end point, curve and flag for each kept path curve; RemoveSuperset deletes from
    /// it by the same indices as the curves list, so it must hold only entries added by the current
    /// GetPathCurves call.
    /// </summary>
    public List<(
        XYZ start, XYZ end, Curve localPathCurves, bool slopeFace
        )>
        height_pathCurves = new();


    public WallMetering(Wall wall, RailingWalls railingWalls)
    {
        this.railingWalls = railingWalls;
        this.wall = wall;
        var locWall = wall.Location as LocationCurve;
        // Top faces supply both the cross edges and the surfaces sampled for heights.
        topFaces = GeometryFunctions.GetTopFaces(this.wall);
        localCurve = locWall.Curve;
        elementId = wall.Id;
        id = wall.Id.IntegerValue;
        localCurveInZero = localCurve.Clone().TranslateToZero();
        unboundLocalCurveInZero = localCurveInZero.Clone();
        unboundLocalCurveInZero.MakeUnbound();

        JoinedElementIdsOnEnd0 = locWall.get_ElementsAtJoin(0)
            .Cast<Element>()
            .Select(x => (long)x.Id.IntegerValue)
            .Except(new List<long>
                {
                    id
                }
            )
            .ToList();

        JoinedElementIdsOnEnd1 = locWall.get_ElementsAtJoin(1)
            .Cast<Element>()
            .Select(x => (long)x.Id.IntegerValue)
            .Except(new List<long>
                {
                    id
                }
            )
            .ToList();

        // Order matters: pairs of crossing edges are dropped before the parameters are refined,
        // and sorting comes last so later walks over the list follow the curve.
        CrossEdgesParameters = FindCrossEdgesParameters();
        RemoveExtraParameters();
        FindIntersectionsFaceWithVertLine();
        SortCrossEdgesParameters();
    }


    /// <summary>
    /// Intersects the unbound wall curve with each whole cross edge and replaces the stored
    /// parameter with the U of the first hit; entries with no hit, or whose intersection throws,
    /// keep the parameter found from the tessellated edge.
    /// </summary>
    private void FindIntersectionsFaceWithVertLine()
    {
        for (var i = 0; i < CrossEdgesParameters.Count; i++)
        {
            try
            {
                var intersectionResultArrayResults
                    = unboundLocalCurveInZero.Intersect(
                        CrossEdgesParameters[i].crossEdge,
                        out var intersectionResultArray
                    );

                var intersectionResultArrayInt
                    = intersectionResultArrayResults
                        .Equals(SetComparisonResult.Overlap);

                if (intersectionResultArrayInt == false)
                    continue;

                var result
                    = intersectionResultArray.Cast<IntersectionResult>()
                        .ToList();

                CrossEdgesParameters[i] = (result.First().UVPoint.U,
                    CrossEdgesParameters[i].crossEdge);
            }
            catch (Exception e)
            {
            }
        }
    }

    /// <summary>
    /// Drops both edges of every pair whose curves intersect each other, so an edge touching any
    /// other cross edge is discarded.
    /// </summary>
    private void RemoveExtraParameters()
    {
        var removeIndexes = new List<int>();

        for (var i = 0; i < CrossEdgesParameters.Count; i++)
        {
            for (var z = i + 1; z < CrossEdgesParameters.Count; z++)
            {
                var intersectionResultArrayResults
                    = CrossEdgesParameters[i].crossEdge.Intersect(
                        CrossEdgesParameters[z].crossEdge);

                var intersectionResultArrayInt
                    = intersectionResultArrayResults
                        .Equals(SetComparisonResult.Overlap);

                if (intersectionResultArrayInt)
                {
                    removeIndexes.Add(i);
                    removeIndexes.Add(z);
                }
            }
        }

        // Indices are removed from highest to lowest so earlier ones stay valid, and a repeated
        // index, adjacent after sorting, is removed once. Example: flagged pairs (0,2) and (2,3)
        // give [0,2,2,3], reversed to [3,2,2,0], removing entries 3, 2 and 0.
        removeIndexes.Sort();
        removeIndexes.Reverse();

        var set = -1;
        foreach (var removeIndex in removeIndexes)
        {
            if (removeIndex == set)
                continue;

            CrossEdgesParameters.RemoveAt(removeIndex);
            set = removeIndex;
        }
    }

    /// <summary>
    /// Passes each parameter through localCurve's normalized form and back to raw form, then orders
    /// entries by ascending parameter along the wall's curve.
    /// </summary>
    private void SortCrossEdgesParameters()
    {
        var parameters = new List<(double param, Curve crossEdge)>();

        foreach (var tuple in CrossEdgesParameters)
        {
            var normalized = localCurve.ComputeNormalizedParameter(tuple.param);
            var raw = localCurve.ComputeRawParameter(normalized);
            parameters.Add((raw, tuple.crossEdge));
        }

        parameters.Sort((x, y) => x.param.CompareTo(y.param));

        CrossEdgesParameters = parameters;
    }

    /// <summary>
    /// End 0 uses the end-0 joins and any other value the end-1 joins. Collects every cross edge of
    /// the joined walls' entries and returns each of this wall's parameters whose edge is not
    /// disjoint from one of them, with duplicates removed; the list is empty when no joined wall
    /// has an entry.
    /// </summary>
    public List<double> GetJoinEdgesParameters(int end)
    {
        var joinElementIdsOnEnd
            = end.Equals(0) ? JoinedElementIdsOnEnd0 : JoinedElementIdsOnEnd1;

        var result = railingWalls.WallMeteringList
            .Where(wallMetering =>
                joinElementIdsOnEnd.IndexOf(wallMetering.id) != -1)
            .ToList()
            .SelectMany(x => x.CrossEdgesParameters).ToList();

        var joinEdgesParameters = new List<double>();

        foreach (var pCurve in result)
        {
            foreach (var tuple in CrossEdgesParameters)
            {
                var intersectionResultArrayResults
                    = tuple.crossEdge.Intersect(pCurve.crossEdge,
                        out var intersectionResultArray);

                var inLine = !intersectionResultArrayResults
                    .Equals(SetComparisonResult.Disjoint);

                if (inLine)
                    joinEdgesParameters.Add(tuple.param);
            }
        }

        joinEdgesParameters = joinEdgesParameters.ToHashSet().ToList();

        return joinEdgesParameters;
    }


    /// <summary>
    /// Builds a vertical unbound line through the wall's location curve at every cross parameter,
    /// then, for each curve loop of each top face, collects the single-point hits of the loop's
    /// curves on those lines. Points are grouped by loop and follow the sorted parameter order, so
    /// a loop's first and last points are its lowest- and highest-parameter hits. Loops with no
    /// hits are left out.
    /// </summary>
    public List<(bool face, List<(double param, XYZ point)> satisfyingPoints)>
        GetFaceSortedPoints()
    {
        List<(Line vert, double param)> lineVertParam = new();

        foreach (var tuple in CrossEdgesParameters)
        {
            // Raw rather than normalized evaluation, matching the raw parameters stored in
            // CrossEdgesParameters.
            var next = localCurve.Evaluate(tuple.param, false);
            var next1 = Line.CreateUnbound(next, XYZ.BasisZ);
            lineVertParam.Add((next1, tuple.param));
        }


        var listEdges = new List<
            (
                bool face,
                List<(double param, XYZ point)> satisfyingPoints
                )
        >();


        foreach (var face in topFaces)
        {
            foreach (var contour in face.GetEdgesAsCurveLoops())
            {
                var points = new List<(double param, XYZ point)>();

                foreach (var tuple in lineVertParam)
                {
                    foreach (var curve in contour)
                    {
                        var intersectionResultArrayResults
                            = curve.Intersect(tuple.vert,
                                out var intersectionResultArray);

                        var intersectionResultArrayInt
                            = intersectionResultArrayResults
                                .Equals(SetComparisonResult.Overlap);

                        if (!intersectionResultArrayInt)
                            continue;

                        var result
                            = intersectionResultArray.Cast<IntersectionResult>()
                                .ToList();

                        var count = result.Count;

                        // An intersection that yields more than one point is skipped.
                        if (!count.Equals(1))
                            continue;

                        points.Add((tuple.param, result.First().XYZPoint));
                    }
                }

                if (points.Any())
                {
                    // True when the loop's first and last points differ in height by less than
                    // Menu.maxHeightDifferenceFeet; with a limit of 0.5 ft, Z values 10.0 and 10.3
                    // differ by 0.3 and give true.
                    var valueTuple = Math.Abs(
                                         points.First().point.Z
                                         - points.Last().point.Z
                                     )
                                     < Menu.maxHeightDifferenceFeet;

                    listEdges.Add((valueTuple, points));
                }
            }
        }

        return listEdges;
    }

    /// <summary>
    /// Turns each FacePoints entry with at least two points into a bound piece of the unbound wall
    /// curve, running from its first point's parameter to its last point's parameter after
    /// ReplaceJoin may move either end to the wall's end. Pieces no longer than
    /// Menu.minSnippetLengthFeet, and pieces whose binding throws, are counted and logged in Menu
    /// rather than kept. Overlapping pieces are then removed by RemoveSuperset.
    /// </summary>
    public List<Curve> GetPathCurves()
    {
        var curves = new List<Curve>();

        foreach (var valueTuple in FacePoints)
        {
            var isBig = valueTuple.Item2.Count > 1;

            if (!isBig)
            {
                // The wall is recorded as failed only when its single loop had fewer than two
                // points; with several loops, a short loop is just skipped.
                if (FacePoints.Count.Equals(1))
                    railingWalls.failed_build_railing_wall_ids.Add(elementId);

                continue;
            }


            var minPoint = ReplaceJoin(valueTuple.Item2.First());

            var maxPoint = ReplaceJoin(valueTuple.Item2.Last());

            var backInvolution = minPoint.param > maxPoint.param;

            var curve = unboundLocalCurveInZero.Clone();

            // Only the parameters are swapped, so MakeBound gets a rising range; the start and end
            // points stored in height_pathCurves keep their original order.
            if (backInvolution)
            {
                var v = minPoint.param;
                minPoint.param = maxPoint.param;
                maxPoint.param = v;
            }

            try
            {
                curve.MakeBound(minPoint.param, maxPoint.param);


                var lengthGreater
                    = curve.ApproximateLength > Menu.minSnippetLengthFeet;


                if (lengthGreater)
                {
                    height_pathCurves.Add((minPoint.point, maxPoint.point,
                        curve, valueTuple.face));
                    curves.Add(curve);
                }
                else
                {
                    Menu._counterMinSnippetLengthFeet++;
                    Menu._logMinSnippetLengthFeet += " | "
                        + Math.Round(curve.ApproximateLength, 2).ToString();
                }
            }
            catch
            {
                // Binding can throw, for instance when the two parameters are too close, and such
                // a piece is counted with an empty log entry.
                Menu._counterMinSnippetLengthFeet++;
                Menu._logMinSnippetLengthFeet += " | ";
            }
        }

        curves = RemoveSuperset(curves);


        return curves;
    }

    /// <summary>
    /// Compares every pair and marks the later curve when both are equal. When Revit reports a
    /// subset relation, it also marks the later curve if the earlier curve's end parameters match
    /// the later one's in either order, or if the earlier range covers the later one. Example: an
    /// earlier curve on [0, 10] and a later one on [2, 5] give 0 &lt;= 2 and 10 &gt;= 5, so the
    /// later one is removed.
    /// </summary>
    private List<Curve> RemoveSuperset(List<Curve> curves)
    {
        var removeIndexes = new List<int>();

        for (var i = 0; i < curves.Count - 1; i++)
        {
            for (var z = i + 1; z < curves.Count; z++)
            {
                var intersectionResultArrayResults
                    = curves[i].Intersect(curves[z]);

                var intersectionResultArrayInt
                    = intersectionResultArrayResults
                        .Equals(SetComparisonResult.Equal);

                if (intersectionResultArrayInt)
                {
                    removeIndexes.Add(z);
                }
                else if (intersectionResultArrayResults
                    .Equals(SetComparisonResult.Subset))
                {
                    var next = curves[i].GetEndParameter(0);

                    var next1 = curves[z].GetEndParameter(0);

                    var next2 = curves[z].GetEndParameter(1);

                    var next3 = curves[i].GetEndParameter(1);


                    var ok0 = (next == next1 || next == next2);

                    var ok1 = (next3 == next2 || next3 == next1);

                    if (ok0
                        && ok1)
                    {
                        removeIndexes.Add(z);
                    }


                    var ok2 = (next <= next1 && next3 >= next2);

                    if (ok2)
                    {
                        removeIndexes.Add(z);
                    }
                }
            }
        }


        // Indices are made unique and removed from highest to lowest, from both curves and
        // height_pathCurves, so the two lists stay aligned.
        removeIndexes = removeIndexes.ToHashSet().ToList();

        removeIndexes.Sort();
        removeIndexes.Reverse();

        var set = -1;
        foreach (var removeIndex in removeIndexes)
        {
            if (removeIndex == set)
                continue;

            curves.RemoveAt(removeIndex);

            height_pathCurves.RemoveAt(removeIndex);
        }

        return curves;
    }


    /// <summary>
    /// Returns the point unchanged unless its parameter is one of the join parameters. For arcs and
    /// ellipses, a parameter found in both join lists is also left as is; otherwise end 1 wins over
    /// end 0. The replacement takes the location curve's parameter at that end and the highest
    /// single-point hit of a vertical line through the end point, on this wall's or the joined
    /// walls' top faces.
    /// </summary>
    private (double param, XYZ point) ReplaceJoin(
        (double param, XYZ point) param)
    {
        var index0 = Join0_parametersEdges.IndexOf(param.param);
        var index1 = Join1_parametersEdges.IndexOf(param.param);


        if ((localCurve is Arc
             || localCurve is Ellipse)
            && index0 != -1 && index1 != -1
           )
            return param;

        int EndPointChange = -1;

        if (index0 != -1)
        {
            EndPointChange = 0;
        }

        if (index1 != -1)
        {
            EndPointChange = 1;
        }


        if (EndPointChange != -1)
        {
            var joinElementIdsOnEnd
                = EndPointChange.Equals(0)
                    ? JoinedElementIdsOnEnd0
                    : JoinedElementIdsOnEnd1;

            var joinFaces = new List<Face>(topFaces);

            joinElementIdsOnEnd
                .ForEach(jid =>
                {
                    railingWalls.WallMeteringList
                        .Where(jw => jw.id == jid).ToList()
                        .ForEach(jw => { joinFaces.AddRange(jw.topFaces); }
                        );
                }
                );


            var endPoint = localCurve.GetEndPoint(EndPointChange);

            var vert = Line.CreateUnbound(endPoint,
                new XYZ(0, 0, 1));

            var pointsByFace = new List<XYZ>();

            joinFaces.ToHashSet().ToList().ForEach(face =>
                {
                    var intersectionResultArrayResults
                        = face.Intersect(vert,
                            out var intersectionResultArray);

                    var intersectionResultArrayInt
                        = intersectionResultArrayResults
                            .Equals(SetComparisonResult.Overlap);

                    if (!intersectionResultArrayInt)
                        return;

                    var result
                        = intersectionResultArray.Cast<IntersectionResult>()
                            .ToList();

                    var count = result.Count;
                    if (count.Equals(1))
                    {
                        pointsByFace.Add(result.First().XYZPoint);
                    }
                }
            );

            // Sorted by Z descending so First() is the highest hit; hits at 3.0 and 3.4 give 3.4.
            pointsByFace.Sort(
                (x, y) => y.Z.CompareTo(x.Z));


            // With no hits, First() throws and the original parameter and point are kept.
            try
            {
                param
                    = (localCurve.GetEndParameter(EndPointChange),
                        pointsByFace.First());
            }
            catch
            {
                // ignored
            }
        }

        return param;
    }


    /// <summary>
    /// Gathers every edge of the top faces' curve loops, keeping one per exact midpoint so an edge
    /// shared by two faces counts once. Each edge is tessellated and flattened, and its points are
    /// walked from an anchor. A bound line from the anchor to the next point is intersected with
    /// the unbound wall curve; the anchor moves on when they miss, and the first hit's parameter is
    /// recorded for the edge before the walk stops.
    /// </summary>
    private List<(double param, Curve crossEdge)>
        FindCrossEdgesParameters()
    {
        var crossEdgeParameters
            = new List<(double param, Curve crossEdge)>();

        var Edges
            = topFaces
                .SelectMany(x => x.GetEdgesAsCurveLoops()
                    .SelectMany(contour => contour.ToList())
                ).ToList()
                .GroupBy(x =>
                    new
                    {
                        X = x.Evaluate(0.5, true).X,
                        Y = x.Evaluate(0.5, true).Y,
                        Z = x.Evaluate(0.5, true).Z,
                    }
                )
                .Select(x => x.First())
                .ToList();

        foreach (var edge in Edges)
        {
            var SelfEdgePoints = edge.Tessellate();

            var SelfEdgePointsFlat = SelfEdgePoints
                .Select(x => x.Flat(0))
                .ToList();

            var SelfEdgePointsOne = SelfEdgePointsFlat.First();


            // When building or intersecting a segment throws, for example when two points are too
            // close for Line.CreateBound, the anchor stays put so the next point forms a longer
            // segment.
            for (int i = 1; i < SelfEdgePointsFlat.Count; i++)
            {
                try
                {
                    var back_line
                        = Line.CreateBound(
                            SelfEdgePointsOne,
                            SelfEdgePointsFlat[i]);

                    var SetComparisonResultInt
                        = unboundLocalCurveInZero
                            .Intersect(
                                back_line,
                                out var intersectionResultArray
                            );

                    bool hasIntersect
                        = SetComparisonResultInt
                            .Equals(
                                SetComparisonResult.Overlap);

                    if (hasIntersect == false)
                    {
                        SelfEdgePointsOne = SelfEdgePointsFlat[i];
                        continue;
                    }

                    var intersectionResultList =
                        intersectionResultArray
                            .Cast<IntersectionResult>()
                            .ToList();

                    crossEdgeParameters.Add((intersectionResultList.First()
                        .UVPoint.U, edge));

                    break;
                }
                catch (Exception e)
                {
                    if (i.Equals(SelfEdgePointsFlat.Count - 1))
                    {
                        try
                        {
                            SelfEdgePointsOne
                                = SelfEdgePointsFlat[i - 1];
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        // Keeps one edge per exactly equal parameter, the first one found.
        return crossEdgeParameters
            .GroupBy(x => x.param)
            .Select(x => x.First())
            .ToList();
    }
}
