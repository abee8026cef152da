/*
 * Extracts curves from geometry in two ways. GetSolidIntersectionCurves intersects two solids with
 * a Revit Boolean operation and keeps the result's border edges. GetMeshSliceCurves turns mesh
 * triangles in the Z band of a bounding box into directed segments: whole triangle edges, or
 * pieces cut where edges meet the solid's faces whose normal has no Z component. It merges those
 * segments, folds segments that touch others into isolated neighbours sharing an endpoint, and
 * emits the survivors as lines. Apart from the Cast of the solid's faces, the early guards and the
 * final list mean both methods return a list rather than null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Revit.DB;

internal static partial class GeometryIntersections
{
    public static List<Curve> GetSolidIntersectionCurves(Solid solidA, Solid solidB)
    {
        // A null solid short-circuits to an empty list before any Boolean call is made.
        if (solidA == null || solidB == null) return new List<Curve>();
        List<Curve> results = new List<Curve>();
        try
        {
            // Any failure, including a Boolean operation Revit cannot compute or a null result
            // whose Edges access throws, is swallowed by the empty catch and yields an empty list.
            Solid result = BooleanOperationsUtils.ExecuteBooleanOperation(solidA, solidB, BooleanOperationsType.Intersect);
            {
                List<Edge> edges = new List<Edge>();
                foreach (Edge e in result.Edges)
                {
                    List<Face> BelongFaces = new List<Face>();
                    for (int i = 0; i < 2; i++)
                    {

                        Face f = e.GetFace(i);

                        if (f != null)
                        {
                            BelongFaces.Add(f);
                        }
                    }
                    // Only edges with exactly one non-null adjacent face are kept; edges shared by
                    // two faces are dropped.
                    if (BelongFaces.Count.Equals(1))
                    {

                        edges.Add(e);
                    }
                }
                results = edges.Select(s => s.AsCurve()).ToList();
            }
        }
        catch (Exception)
        {

        }

        // results starts as an empty list and is only ever replaced, so both branches return a
        // list, never null.
        if (results.Count > 0)
        {
            return results;

        }
        else
        {
            return new List<Curve>();
        }
    }



    public static List<Curve> GetMeshSliceCurves(List<Mesh> meshes, BoundingBoxXYZ boundingBoxXYZ, Solid solid)
    {
        // Only an empty mesh list or a missing box is guarded here; the band used below runs from
        // the box's minimum Z to its maximum Z.
        if (meshes.Count.Equals(0) || boundingBoxXYZ == null) return new List<Curve>();

        double k1_z = boundingBoxXYZ.Min.Z;
        double k2_z = boundingBoxXYZ.Max.Z;
        // Faces whose normal has an exact zero Z component are vertical faces, and they act as the
        // cutters. They are ordered from highest origin Z down, which sets the order in which hit
        // points enter edgePoints below. Cast needs every face of the solid to be a PlanarFace.
        List<PlanarFace> OrderedPlanarFaces = solid.Faces.Cast<PlanarFace>().Where(x => x.FaceNormal.Z.Equals(0))
            .OrderByDescending(s => s.Origin.Z).ToList();

        List<TriangleRecord> triangles = GeometryHelpers.BuildTriangleInfos(meshes);
        List<DirectedSegment> segments = new List<DirectedSegment>();
        // A triangle is kept when a vertex lies in the Z range or when its vertices lie on both
        // sides of the range, so a triangle spanning the whole band is sliced too.
        List<TriangleRecord> rangeTriangles = triangles.Where(t => GeometryHelpers2.CountValuesInRange(t.Vertices, k1_z, k2_z) > 0
            || (t.Vertices.Any(v => v.Z < k1_z) && t.Vertices.Any(v => v.Z > k2_z))).ToList();
        List<TriangleRecord> loops = rangeTriangles.Where(IsLoopTriangle).ToList();
        // Triangles picked by IsLoopTriangle add their segments through CollectLoopSegments, which
        // runs in parallel over the shared segments list; the cut triangles are handled after it,
        // sequentially.
        Parallel.For(0, loops.Count, index => CollectLoopSegments(loops, segments, index));
        List<TriangleRecord> cutTriangles = rangeTriangles.Where(IsCutTriangle).ToList();

        for (int n = 0; n < cutTriangles.Count; n++)
        {
            TriangleRecord triangle = cutTriangles[n];
            List<XYZ> allZeroPoints = new List<XYZ>();
            for (int j = 0; j < triangle.Edges.Count; j++)
            {
                TriangleEdge edge = triangle.Edges[j];
                // An edge with both ends in the band is kept whole as an Inside segment and needs
                // no face tests.
                if (GeometryHelpers2.IsWithinRange(edge.StartPoint.Z, k1_z, k2_z) && GeometryHelpers2.IsWithinRange(edge.EndPoint.Z, k1_z, k2_z))
                {
                    segments.Add(new DirectedSegment(edge.StartPoint, edge.EndPoint, SegmentKind.Inside));
                    continue;
                }

                List<XYZ> edgePoints = new List<XYZ>();
                double distance = edge.StartPoint.DistanceTo(edge.EndPoint);
                // Edges shorter than Revit's short curve tolerance are skipped, since
                // Line.CreateBound rejects lines that short.
                if (distance < RevitContext.RevitApplication.ShortCurveTolerance)
                {

                    continue;
                }

                Line l = Line.CreateBound(edge.StartPoint, edge.EndPoint);

                foreach (PlanarFace planarFace in OrderedPlanarFaces)
                {
                    // Each hit on a vertical face is stored twice: in edgePoints, to clip this
                    // edge, and in allZeroPoints, to build section segments across the whole
                    // triangle.
                    SetComparisonResult setComparisonResult = ((Face)planarFace).Intersect(l, out IntersectionResultArray intersectionResultArray);
                    if (setComparisonResult == SetComparisonResult.Overlap ||
                        setComparisonResult == SetComparisonResult.Subset ||
                        setComparisonResult == SetComparisonResult.Superset)
                    {

                        for (int i = 0; i < intersectionResultArray.Size; i++)
                        {
                            XYZ XYZt = intersectionResultArray.get_Item(i).XYZPoint;
                            edgePoints.Add(XYZt);
                            allZeroPoints.Add(XYZt);
                        }
                    }
                }

                // With one hit, the in-band part is kept: the segment runs from start to hit if
                // the start is in the band, otherwise from hit to end if the end is. Two in-band
                // hits give a Crossing segment between them. Zero hits, or more than two, add
                // nothing for this edge.
                if (edgePoints.Count.Equals(1))
                {
                    if (GeometryHelpers2.IsWithinRange(edge.StartPoint.Z, k1_z, k2_z) && GeometryHelpers2.IsWithinRange(edgePoints.First().Z, k1_z, k2_z))
                    {
                        segments.Add(new DirectedSegment(edge.StartPoint, edgePoints[0], SegmentKind.Clipped));
                    }
                    else if (GeometryHelpers2.IsWithinRange(edge.EndPoint.Z, k1_z, k2_z) && GeometryHelpers2.IsWithinRange(edgePoints.First().Z, k1_z, k2_z))
                    {
                        segments.Add(new DirectedSegment(edgePoints[0], edge.EndPoint, SegmentKind.Clipped));
                    }
                }
                else if (edgePoints.Count.Equals(2))
                {
                    if (GeometryHelpers2.IsWithinRange(edgePoints[0].Z, k1_z, k2_z) && GeometryHelpers2.IsWithinRange(edgePoints[1].Z, k1_z, k2_z))
                    {
                        segments.Add(new DirectedSegment(edgePoints[0], edgePoints[1], SegmentKind.Crossing));
                    }
                }
            }


            // Hits from all edges are grouped by GetPointLevel and deduplicated. A level with at
            // least two distinct points adds one Section segment from its first two points; any
            // further points at that level are ignored.
            if (allZeroPoints.Count >= 2)
            {
                foreach (IGrouping<double, XYZ> group in allZeroPoints.GroupBy(GetPointLevel))
                {
                    List<XYZ> levelPoints = group.ToList();
                    levelPoints = CurveGeometry.DeduplicatePoints(levelPoints);
                    if (levelPoints.Count >= 2)
                    {
                        segments.Add(new DirectedSegment(levelPoints[0], levelPoints[1], SegmentKind.Section));
                    }
                }
            }
        }

        List<DirectedSegment> sw = new List<DirectedSegment>();
        // MergeSegment runs in parallel over segments and writes into sw; the next line drops any
        // null entries before matching starts.
        Parallel.For(0, segments.Count, index => MergeSegment(segments, sw, index));

        sw = sw.Where(k => k != null).ToList();



        double tolerance = 0.005;
        // Each segment matches itself at distance 0, so Count > 1 means another segment has an
        // endpoint within 0.005 of one of its ends. For example, with A (0,0)-(1,0) and B
        // (1,0.001)-(2,0), the distance from A.End to B.Start is 0.001, so both become centerline
        // candidates. A segment that touches nothing stays an edge line.
        List<DirectedSegment> willBeCenterlineList = sw.Where(p1 => sw.Where(p2 => p1.Start.DistanceTo(p2.End) < tolerance ||
        p1.Start.DistanceTo(p2.Start) < tolerance ||
        p1.End.DistanceTo(p2.Start) < tolerance ||
        p1.End.DistanceTo(p2.End) < tolerance
        ).ToList().Count > 1).ToList();
        List<DirectedSegment> willBeEdgelineList = sw.Except(willBeCenterlineList).ToList();


        int misses = 0;
        // Each pass tries midLine = willBeCenterlineList[i] against the edge lines in four
        // endpoint pairings, in fixed order, and stops at the first match; the edge line's
        // touching endpoint is moved to midLine's far end. For example, take edge (5,0)-(1,0) and
        // mid (1,0)-(0,0): the first two tests fail, then E.End matches mid.Start, so the edge
        // becomes (5,0)-(0,0).
        for (int i = 0; i <= willBeCenterlineList.Count;)
        {
            if (willBeCenterlineList.Count <= 0) break;

            DirectedSegment midLine = willBeCenterlineList[i];

            DirectedSegment someEdgeLine = willBeEdgelineList.FirstOrDefault(e =>

               e.Start.DistanceTo(midLine.Start) < tolerance
                );

            if (someEdgeLine != null)
            {
                someEdgeLine.Start = midLine.End;

            }
            else
            {
                someEdgeLine = willBeEdgelineList.FirstOrDefault(e =>

                  e.Start.DistanceTo(midLine.End) < tolerance
                   );
                if (someEdgeLine != null)
                {
                    someEdgeLine.Start = midLine.Start;

                }
                else
                {
                    someEdgeLine = willBeEdgelineList.FirstOrDefault(e =>

                     e.End.DistanceTo(midLine.Start) < tolerance
                      );
                    if (someEdgeLine != null)
                    {
                        someEdgeLine.End = midLine.End;

                    }
                    else
                    {
                        someEdgeLine = willBeEdgelineList.FirstOrDefault(e =>

                     e.End.DistanceTo(midLine.End) < tolerance
                      );
                        if (someEdgeLine != null)
                        {
                            someEdgeLine.End = midLine.Start;

                        }

                    }
                }
            }




            // On a match the mid line is consumed and the scan restarts at 0, because the moved
            // endpoint may now reach other mid lines; misses resets too.
            if (someEdgeLine != null)
            {
                someEdgeLine.Length = someEdgeLine.Start.DistanceTo(someEdgeLine.End);
                willBeCenterlineList.Remove(midLine);
                i = 0;
                misses = 0;
            }
            else
            {
                // misses counts consecutive failures since the last match. Once it reaches the
                // list size, every remaining mid line has been tried without success, so they are
                // left out of the result and the loop ends. Otherwise i wraps back to 0 after the
                // last item.
                misses++;
                if (misses >= willBeCenterlineList.Count) break;

                if (i.Equals(willBeCenterlineList.Count - 1))
                {
                    i = 0;
                }
                else
                {
                    i++;
                }
            }
        }

        // Only edge lines whose Length is nonzero are emitted; Length is recomputed above for
        // every edge line that was extended.
        List<DirectedSegment> MatchedList = willBeEdgelineList.Where(s => !s.Length.Equals(0)).ToList();

        // AsParallel without AsOrdered does not preserve MatchedList order, so the curves come
        // back in no fixed order.
        List<Curve> curves0 = MatchedList.AsParallel().Select(s => Line.CreateBound(s.Start, s.End)).Cast<Curve>().ToList();

        return curves0;

    }
}
