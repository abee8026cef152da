/*
 * Turns slice geometry into boundary curves. SliceSolid intersects two solids and returns the
 * edges of the result that report exactly one adjoining face. SliceMeshes clips mesh triangles to
 * the vertical range of a bounding box and builds an outline from the pieces. Triangles are first
 * classified against the box heights: those inside contribute all their edges, and crossing ones
 * contribute clipped edges plus a connecting line at each horizontal box face. Segments that occur
 * twice are dropped as shared edges, very short ones are merged into neighbours, and the rest
 * become bound lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using Terracing.CurveFunctions;
using Terracing.Entities;

namespace Terracing.Geometry
{
    internal static class SliceFunctions
    {

        /// <summary>
        /// The Boolean intersection keeps only the part of solidSource inside sliceSolid. Each edge
        /// of that result is tested for how many of its two face slots are filled, and only edges
        /// with exactly one are returned as curves. An exception from the Boolean operation or from
        /// edge traversal leaves the list empty.
        /// </summary>
        public static List<Curve> SliceSolid(Solid solidSource, Solid sliceSolid)
        {
            // solidSource - исходный Solid, который пересекается с sliceSolid
            // sliceSolid - бокс значения солида по которому будет проходить разрез.

            // если один из солидов пустой возвращает пустоту
            if (solidSource == null || sliceSolid == null) return new List<Curve>();

            List<Face> solidSourseFaces = new List<Face>();
            List<Curve> lines = new List<Curve>();

            try
            {
                Solid newSolid = BooleanOperationsUtils.ExecuteBooleanOperation(solidSource, sliceSolid, BooleanOperationsType.Intersect);

                // создание разреза объекта solid боксом sliceSolid
                solidSourseFaces = newSolid.Faces.Cast<Face>().ToList();

                // список рёбер, примыкающих только к одной грани
                List<Edge> connectedEdges = new List<Edge>();

                foreach (Edge edge in newSolid.Edges)
                {
                    List<Face> edgeFaces = new List<Face>();

                    // GetFace is queried for indices 0 and 1, the two sides of an edge, and a null
                    // result is not counted.
                    for (int i = 0; i < 2; i++)
                    {
                        Face face = edge.GetFace(i);
                        if (face != null) edgeFaces.Add(face);
                    }

                    if (edgeFaces.Count.Equals(1)) connectedEdges.Add(edge);
                }

                lines = connectedEdges.Select(x => x.AsCurve()).ToList();
            }
            catch (Exception)
            {
            }

            // lines is never null here, so both branches return a list; an empty one means no
            // single-face edges or a failed intersection.
            if (lines.Count > 0) return lines;
            else return new List<Curve>();
        }

        /// <summary>
        /// Only the Z extents of sliceBoundingBox are used to classify triangles and to accept
        /// points, while sliceSolid supplies the planes that crossing edges are cut against. A hit
        /// on a plane outside the box's Z range fails the inside checks and is dropped. An empty
        /// mesh list or a null box gives an empty result.
        /// </summary>
        public static List<Curve> SliceMeshes(List<Mesh> meshes, BoundingBoxXYZ sliceBoundingBox, Solid sliceSolid)
        {
            // выход если нет сетки или ограничивающей коробки
            if (meshes.Count.Equals(0) || sliceBoundingBox == null) return new List<Curve>();

            double bottomLevel = sliceBoundingBox.Min.Z;
            double tipLevel = sliceBoundingBox.Max.Z;

            // Keeps only faces whose normal points straight up or down, the top and bottom caps of
            // the slicing box, ordered top first. Every face is cast to PlanarFace, so sliceSolid
            // is expected to consist of planar faces.
            List<PlanarFace> box_faces_upper_lower = sliceSolid.Faces.Cast<PlanarFace>().Where(x =>
            x.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ) || x.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ.Negate())).OrderByDescending(x => x.Origin.Z).ToList();

            // подготовка и сортировка входной сетки
            List<CustomMeshTriangle> customMeshTriangles = GeometryFunctions.GetCustomMeshTriangles(meshes);

            List<CurveSegment> segments = new List<CurveSegment>();

            // GetTrianglePosition tags each triangle against bottomLevel and tipLevel. Only
            // triangles tagged inside or intersecting are used below; all others contribute
            // nothing.
            List<CustomMeshTriangle> customMeshSegmented = PolygonFunctions.GetTrianglePosition(customMeshTriangles, bottomLevel, tipLevel);

            List<CustomMeshTriangle> trianglesInside = customMeshSegmented.Where(x => x.PositionTriangle.Equals(PositionTriangle.InsideBoundingBox)).ToList();

            // Inside triangles are processed in parallel. Each triangle's segments are built
            // locally and then appended under a lock, because List is not thread-safe.
            Parallel.For(0, trianglesInside.Count, i =>
            {
                List<CurveSegment> newSegments = trianglesInside[i].Edges.Select(x => new CurveSegment(x.PointA, x.PointB,
                DescriptionEdge.AllEdgesInsideBoundingBox)).ToList();

                lock (segments)
                {
                    segments.AddRange(newSegments);
                }
            });

            List<CustomMeshTriangle> trianglesIntersected = customMeshSegmented.Where(x => x.PositionTriangle.Equals(PositionTriangle.IntersectsWithBoundingBox)).ToList();

            for (int i = 0; i < trianglesIntersected.Count; i++)
            {
                CustomMeshTriangle triangleIntersected = trianglesIntersected[i];

                List<XYZ> intersections = new List<XYZ>(); 

                for (int j = 0; j < triangleIntersected.Edges.Count; j++)
                {

                    TriangleEdge triangleEdge = triangleIntersected.Edges[j];

                    // An edge with both ends within the range is kept whole, even though its
                    // triangle as a whole crosses the box.
                    if (triangleEdge.PointA.Z.PointInsideFrame(bottomLevel, tipLevel) && triangleEdge.PointB.Z.PointInsideFrame(bottomLevel, tipLevel))
                    {
                        CurveSegment newSegment = new CurveSegment(triangleEdge.PointA, triangleEdge.PointB, DescriptionEdge.FullEdge);

                        segments.Add(newSegment);

                        continue;
                    }

                    List<XYZ> intersectPoints = new List<XYZ>();

                    // при длине меньше допуска линию ребра построить нельзя
                    double edgeLength = triangleEdge.PointA.DistanceTo(triangleEdge.PointB);

                    // Line.CreateBound rejects curves shorter than ShortCurveTolerance, so such
                    // edges are skipped before a line is built.
                    if (edgeLength < GlobalVars.App.ShortCurveTolerance) continue;

                    Line edgeLine = Line.CreateBound(triangleEdge.PointA, triangleEdge.PointB);

                    IntersectionResultArray results = new IntersectionResultArray();

                    foreach (PlanarFace boundingPlane in box_faces_upper_lower)
                    {

                        // Each hit is stored twice: in intersectPoints, to clip this edge, and in
                        // intersections, to join the triangle's cut points afterwards.
                        var intersectionResult = boundingPlane.Intersect(edgeLine, out results);

                        if (!(intersectionResult.Equals(SetComparisonResult.Overlap) || intersectionResult.Equals(SetComparisonResult.Subset) || intersectionResult.Equals(SetComparisonResult.Superset)))
                        {
                            continue;
                        }
                        for (int r = 0; r < results.Size; r++)
                        {
                            XYZ intersectionPoint = results[r].XYZPoint;
                            {
                                intersectPoints.Add(intersectionPoint);
                                intersections.Add(intersectionPoint);
                            }
                        }
                    }

                    // One hit means the edge crosses one cap, so the segment runs from whichever
                    // endpoint is in range to the hit. Example: with a range of 0 to 10, A at Z 5
                    // and B at Z 12, the hit at Z 10 gives a segment from A to the hit.
                    if (intersectPoints.Count.Equals(1))
                    {

                        // условие если первая точка ребра треугольника внутри направляющего прямоугольника, вторая за его пределами
                        if (triangleEdge.PointA.Z.PointInsideFrame(bottomLevel, tipLevel) && intersectPoints.First().Z.PointInsideFrame(bottomLevel, tipLevel))
                        {
                            CurveSegment newSegment = new CurveSegment(triangleEdge.PointA, intersectPoints[0], DescriptionEdge.SegmentEdgeOneIntersection);
                            segments.Add(newSegment);

                            continue;
                        }
                        else if (triangleEdge.PointB.Z.PointInsideFrame(bottomLevel, tipLevel) && intersectPoints.First().Z.PointInsideFrame(bottomLevel, tipLevel))
                        {
                            CurveSegment newSegment = new CurveSegment(intersectPoints[0], triangleEdge.PointB, DescriptionEdge.SegmentEdgeOneIntersection);
                            segments.Add(newSegment);

                            continue;
                        }
                    }
                    else if (intersectPoints.Count.Equals(2))
                    {
                        // Two hits mean the edge passes through both caps, and the piece between
                        // them is kept. An edge with no hits, or whose checks fail, adds nothing.
                        if (intersectPoints[0].Z.PointInsideFrame(bottomLevel, tipLevel) && intersectPoints[1].Z.PointInsideFrame(bottomLevel, tipLevel))
                        {
                            CurveSegment newSegment = new CurveSegment(intersectPoints[0], intersectPoints[1], DescriptionEdge.SegmentEdgeTwoIntersections);
                            segments.Add(newSegment);

                            continue;
                        }
                    }
                }

                // Fewer than two cut points cannot form a line across the triangle.
                if (intersections.Count < 2) continue;

                // Points are grouped by Z rounded to 9 decimals, so hits on the same cap fall into
                // one group. Each group with at least two distinct points joins its first two into
                // a ConnectionLine, closing the cut across the triangle. Example: hits at (0,0,10)
                // and (1,0,10) become one line at Z 10.
                var pointGroups = intersections.GroupBy(x => Math.Round(x.Z, 9));

                foreach(var group in pointGroups)
                {
                    List<XYZ> pointSortedByZ = group.ToList();

                    pointSortedByZ = pointSortedByZ.DistinctPoints();

                    if (pointSortedByZ.Count < 2) continue;

                    CurveSegment segment = new CurveSegment(pointSortedByZ[0], pointSortedByZ[1], DescriptionEdge.ConnectionLine);

                    segments.Add(segment);
                }
            }

            // удаление дубликатов в контуре
            List<CurveSegment> boundarySegments = new List<CurveSegment>();

            // A segment survives only if exactly one segment in the list has the same Distance and
            // passes CurveFunctions.Equals with it, which counts the segment itself. A segment
            // produced identically by two triangles therefore loses both copies.
            Parallel.For(0, segments.Count, i =>
            {
                if (segments.FindAll(x => x.Distance.Equals(segments[i].Distance)).Where(x =>
                Terracing.CurveFunctions.CurveFunctions.Equals(segments[i].PointA, segments[i].PointB, x.PointA, x.PointB)).Count().Equals(1))
                {
                    lock (boundarySegments)
                    {
                        boundarySegments.Add(segments[i]);
                    }
                }
            });

            // Zero-length segments are removed before stitching.
            boundarySegments = boundarySegments.Where(x => !x.PointA.IsAlmostEqualTo(x.PointB)).ToList();


            // сшивание коротких участков

            double tolerance = 0.005;

            // Segments shorter than 0.005 are not kept on their own; they are merged into an
            // adjoining long segment, or dropped.
            List<CurveSegment> shortSegments = boundarySegments.Where(x => x.Distance < tolerance).ToList();

            List<CurveSegment> longSegments = boundarySegments.Except(shortSegments).ToList();

            int shortIndex = 0;

            int missCount = 0;

            // Each pass tries the current short segment against the long segments in four endpoint
            // pairings. On a match, the long segment's touching end moves to the short segment's
            // other end, the short one is removed, and the scan restarts at index 0. Example:
            // short (0,0,0)-(0.003,0,0) and long (0,0,0)-(1,0,0) match on PointA, so the long
            // becomes (0.003,0,0)-(1,0,0) with Distance 0.997.
            while(shortSegments.Count > 0)
            {
                CurveSegment shortSegment = shortSegments[shortIndex];

                CurveSegment closestLongSegment = null;

                closestLongSegment = longSegments.FirstOrDefault(x => x.PointA.IsAlmostEqualTo(shortSegment.PointA));
                if (closestLongSegment != null) closestLongSegment.PointA = shortSegment.PointB;
                else
                {
                    closestLongSegment = longSegments.FirstOrDefault(x => x.PointA.IsAlmostEqualTo(shortSegment.PointB));
                    if (closestLongSegment != null) closestLongSegment.PointA = shortSegment.PointA;
                    else
                    {
                        closestLongSegment = longSegments.FirstOrDefault(x => x.PointB.IsAlmostEqualTo(shortSegment.PointA));
                        if (closestLongSegment != null) closestLongSegment.PointB = shortSegment.PointB;
                        else
                        {
                            closestLongSegment = longSegments.FirstOrDefault(x => x.PointB.IsAlmostEqualTo(shortSegment.PointB));
                            if (closestLongSegment != null) closestLongSegment.PointB = shortSegment.PointA;
                        }
                    }
                }

                if(closestLongSegment != null)
                {
                    // Distance is stored on the segment, so it is recomputed after an endpoint
                    // moves.
                    closestLongSegment.Distance = closestLongSegment.PointA.DistanceTo(closestLongSegment.PointB);
                    shortSegments.Remove(shortSegment);

                    shortIndex = 0;
                    missCount = 0;
                    continue;
                }

                // ни один из оставшихся коротких участков не удаётся пришить
                missCount++;
                // missCount counts consecutive failures since the last merge, so the loop stops
                // once every remaining short segment has failed in a row. Example: three unmatched
                // segments fail at indices 0, 1 and 2, and the loop breaks at 3. Unmerged short
                // segments never reach the output.
                if (missCount >= shortSegments.Count) break;

                // The index wraps from the last short segment back to 0.
                shortIndex = shortIndex.Equals(shortSegments.Count - 1) ? 0 : shortIndex + 1;
            }

            // Stitching can shorten a long segment, so lengths are checked again against
            // ShortCurveTolerance before Line.CreateBound.
            longSegments = longSegments.Where(x => x.PointA.DistanceTo(x.PointB) >= GlobalVars.App.ShortCurveTolerance).ToList();

            var curves = longSegments.AsParallel().Select(x => Line.CreateBound(x.PointA, x.PointB)).Select(x => x as
            Curve).ToList();

            return curves;
        }
    }
}
