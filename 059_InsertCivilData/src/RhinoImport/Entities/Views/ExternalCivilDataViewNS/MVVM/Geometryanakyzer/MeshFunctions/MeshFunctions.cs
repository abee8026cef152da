/*
 * Turns a Revit Mesh into flat, closed CurveLoop outlines. The MeshProfile constructor finds
 * boundary edges (edges used by exactly one triangle) and chains them into point loops. It
 * flattens those points to Z = 0, drops points closer together than the document's
 * ShortCurveTolerance, and joins the rest with lines. It then filters the loops by minimum area
 * and removes duplicates by perimeter length. The Extensions class adds small point and curve
 * helpers; Flat is the one the profile code uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.Exceptions;

namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.Geometryanakyzer.MeshFunctions
{
    internal static class Extensions
    {
        public static XYZ Flat(this XYZ point, double Z = 0)
        {
            return new XYZ(point.X, point.Y, Z);
        }

        /// <summary>
        /// Points whose coordinates match after rounding to roundValue decimals count as one, and
        /// the first of each group is kept; with the default 9, (1.0000000001, 0, 0) and (1, 0, 0)
        /// collapse to one.
        /// </summary>
        public static List<XYZ> DistinctXYZ(this IEnumerable<XYZ> points, int roundValue = 9)
        {
            return points.GroupBy(x => new { x1 = Math.Round(x.X, roundValue), y = Math.Round(x.Y, roundValue), z = Math.Round(x.Z, roundValue) }).Select(x => x.First()).ToList();
        }
       
        public static Curve TranslateToZero(this Curve curve)
        {
            // Only the start point is moved onto Z = 0; every other point shifts by the same
            // amount, so a sloped curve stays sloped.
            return curve.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * (-curve.GetEndPoint(0).Z)));
        }

        public static Curve TranslateToZ(this Curve curve, double Z = 0)
        {
            // The shift is Z minus the start Z, so a curve starting at Z 3 with Z = 5 moves up by
            // 2.
            return curve.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * (Z - curve.GetEndPoint(0).Z)));
        }

        /// <summary>
        /// Compares the points pair by pair in list order, so the same points in a different order
        /// give false; each distance must be strictly below the tolerance.
        /// </summary>
        public static bool CompareXYZLists(this List<XYZ> points1, List<XYZ> points2, double toleranceDistance = 0.000000001)
        {
            if (!points1.Count.Equals(points2.Count))
                return false;

            for (int i = 0; i < points1.Count; i++)
            {
                double length = points1[i].DistanceTo(points2[i]);

                if (length >= toleranceDistance)
                    return false;
            }
            return true;
        }

        public static CurveArray ToCurveArray(this CurveLoop curveLoop)
        {
            CurveArray curveArray = new CurveArray();
            foreach (Curve curve in curveLoop)
            {
                curveArray.Append(curve);
            }
            return curveArray;
        }

        public static CurveLoop ToCurveLoop(this CurveArray curveArray)
        {
            CurveLoop curveLoop = new CurveLoop();
            foreach (Curve curve in curveArray)
            {
                curveLoop.Append(curve);
            }
            return curveLoop;
        }
    }

    public class MeshProfile
    {
        private Document _doc;
        private Mesh _mesh;
        /// <summary>
        /// Loops whose computed area does not exceed this value are discarded.
        /// </summary>
        private double _minContourArea = 0.5;
        public List<CurveLoop> FlatBoundaries = new List<CurveLoop>();

        public MeshProfile(Document doc, Mesh mesh)
        {
            _doc = doc;
            _mesh = mesh;
            // Each point chain is flattened and turned into a line loop; null loops, loops with
            // fewer than 3 curves and loops below the minimum area are dropped.
            FlatBoundaries = GetMeshBoundariesPoints(mesh)
                .Select(x => x.Select(pt => pt.Flat(0)).ToList())
                .Select(x => CreateFloorBoundariesFromPoints(x))
                .Where(x => x != null)
                .Where(x => x.Count() >= 3)
                .Where(x => ExporterIFCUtils.ComputeAreaOfCurveLoops(new List<CurveLoop>() { x }) >= _minContourArea)
                .ToList();
            // This pass requires the area to be strictly greater, so a loop of exactly 0.5 passes
            // the filter above but is dropped here.
            List<CurveLoop> correctProfiles = new List<CurveLoop>();
            foreach (var profile in FlatBoundaries)
            {
                var area = ExporterIFCUtils.ComputeAreaOfCurveLoops(new List<CurveLoop> { profile });
                if (area > _minContourArea)
                {
                    correctProfiles.Add(profile);

                }
            }
            // Loops count as duplicates when their lengths round to the same tenth; lengths of
            // 12.34 and 12.31 both give 12.3, and only the first loop is kept.
            FlatBoundaries = correctProfiles.GroupBy(x => Math.Round(x.GetExactLength(), 1))
                .Select(x => x.First()).ToList();
        }



        private static IEnumerable<IEnumerable<XYZ>> GetMeshBoundariesPoints(Mesh mesh)
        {
            // MeshEdge equality ignores direction, so an edge shared by two triangles appears
            // twice and is discarded; only edges that occur once remain.
            var boundaryEdges = Enumerable.Range(0, mesh.NumTriangles)
                .Select(mesh.get_Triangle)
                .SelectMany(x => (new[] { new MeshEdge(x.get_Index(0), x.get_Vertex(0), x.get_Index(1), x.get_Vertex(1)),
                     new MeshEdge(x.get_Index(1), x.get_Vertex(1), x.get_Index(2), x.get_Vertex(2)),
                     new MeshEdge(x.get_Index(2), x.get_Vertex(2), x.get_Index(0), x.get_Vertex(0)) }))
                .GroupBy(x => x)
                .Where(x => x.Count().Equals(1))
                .Select(x => x.Key).ToList();

            var visitedEdges = new HashSet<MeshEdge>();
            var loops = new List<IEnumerable<XYZ>>();
            // visitedEdges is shared across passes, and each pass removes the edges it already
            // visited from the list. The list therefore shrinks while the visited count grows, and
            // the loop ends once the visited count reaches the list length.
            while (visitedEdges.Count < boundaryEdges.Count)
            {
                boundaryEdges.RemoveAll(visitedEdges.Contains);
                loops.Add(GetBoundaryPoints(boundaryEdges, visitedEdges));
            }

            return loops.Where(x => x.Count() >= 3);
        }


        private static IEnumerable<XYZ> GetBoundaryPoints(IList<MeshEdge> boundaryEdges, HashSet<MeshEdge> visitedEdges)
        {
            var points = new List<XYZ>(boundaryEdges.Count);

            // The walk starts at the first edge's start vertex and tracks vertices by mesh index,
            // not by coordinates.
            var currentPointIndex = boundaryEdges.First().StartVertexIndex;
            points.Add(boundaryEdges.First().StartVertex);
            visitedEdges.Add(boundaryEdges.First());

            while (visitedEdges.Count < boundaryEdges.Count)
            {
                var currentEdge = boundaryEdges
                    .Where(x => !visitedEdges.Contains(x))
                    .FirstOrDefault(x => x.StartVertexIndex == currentPointIndex || x.EndVertexIndex == currentPointIndex);

                // A missing next edge means the chain has returned to its start or is open, so the
                // walk ends with the points found so far.
                if (currentEdge == null) break;

                visitedEdges.Add(currentEdge);

                var isStartIndex = currentEdge.StartVertexIndex == currentPointIndex;
                // An edge can be entered from either end, so the walk steps to whichever end is
                // not the current vertex.
                currentPointIndex = isStartIndex ? currentEdge.EndVertexIndex : currentEdge.StartVertexIndex;
                var nextPoint = isStartIndex ? currentEdge.EndVertex : currentEdge.StartVertex;

                points.Add(nextPoint);
            }

            return points;
        }

        private CurveLoop CreateFloorBoundariesFromPoints(IList<XYZ> points)
        {
            var loop = new CurveLoop();
            var closedPoints = FilterClosestPoints(points);
            for (int i = 0; i < closedPoints.Count; i++)
            {
                // The last point joins back to the first, which closes the loop.
                var nextIndex = i.Equals(closedPoints.Count - 1) ? 0 : i + 1;
                loop.Append(Line.CreateBound(closedPoints[i], closedPoints[nextIndex]));
            }

            // Returns null when the loop is open or has fewer than 3 curves.
            if (!loop.IsOpen() && !(loop.Count() < 3))
                return loop;
            else return null;
        }

        private IList<XYZ> FilterClosestPoints(IList<XYZ> points)
        {
            // The seed point is met again as the loop's first item, but its distance to itself is
            // zero, so it is not added twice.
            var filteredPoints = new List<XYZ>() { points.First() };
            foreach (var point in points)
            {
                var length = (point - filteredPoints.Last()).GetLength();
                // Each point is tested only against the last kept point, which keeps every segment
                // passed to Line.CreateBound longer than the tolerance.
                if (length > _doc.Application.ShortCurveTolerance)
                    filteredPoints.Add(point);
            }
            while ((filteredPoints.Last() - filteredPoints.First()).GetLength() < _doc.Application.ShortCurveTolerance) //Mesh mapper can cause closing points with 0 distance from each other
                filteredPoints.Remove(filteredPoints.Last());
            return filteredPoints;
        }

        /// <summary>
        /// Identifies an undirected edge by its two vertex indices; the stored coordinates play no
        /// part in equality.
        /// </summary>
        private class MeshEdge
        {
            public MeshEdge(uint startVertexIndex, XYZ startVertex,
                uint endVertexIndex, XYZ endVertex)
            {
                StartVertexIndex = startVertexIndex;
                EndVertexIndex = endVertexIndex;
                StartVertex = startVertex;
                EndVertex = endVertex;
            }

            public uint StartVertexIndex { get; }
            public uint EndVertexIndex { get; }

            public XYZ StartVertex { get; }
            public XYZ EndVertex { get; }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                return obj.GetType() == GetType() && Equals((MeshEdge)obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // The product of the indices is the same in either order, so reversed edges
                    // get equal hashes, which matches Equals.
                    return (int)(StartVertexIndex * EndVertexIndex) * 397;
                }
            }

            private bool Equals(MeshEdge other)
            {
                bool sameOrder = StartVertexIndex == other.StartVertexIndex &&
                                  EndVertexIndex == other.EndVertexIndex;
                bool oppositeOrder = StartVertexIndex == other.EndVertexIndex &&
                                  EndVertexIndex == other.StartVertexIndex;

                return sameOrder || oppositeOrder;
            }
        }
    }
}
