/*
 * Extracts the boundary outlines of a triangle mesh as closed, flat Revit curve loops. Edges used
 * by only one triangle are taken as boundary edges, chained into point loops through shared vertex
 * indices, then turned into CurveLoops via FilterClosestPoints and
 * CreateFloorBoundariesFromPoints. Loops with too few curves or too little area are dropped, and
 * loops of nearly equal length collapse into one, leaving the result in FlatBoundaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using static GeometryConverter.Extensions;

namespace GeometryConverter.MeshFunctions
{
    public class MeshBoundaries
    {
        /// <summary>
        /// Supplies the application's ShortCurveTolerance used when thinning points.
        /// </summary>
        private Document _doc;
        private Mesh _mesh;

        /// <summary>
        /// Minimum loop area, compared against the value from
        /// ExporterIFCUtils.ComputeAreaOfCurveLoops.
        /// </summary>
        private double _minContourArea = (10/10.7639104).Sqft2MeterSquare();
        public List<CurveLoop> FlatBoundaries = new();

        public MeshBoundaries(Document doc, Mesh mesh)
        {
            _doc = doc;
            _mesh = mesh;
            // Each point of every boundary loop is passed through Flat(0) before lines are built.
            var boundaries = GetMeshBoundariesPoints(mesh)
                .Select(x => x.Select(pt => pt.Flat(0)).ToList());
            IEnumerable<CurveLoop> boundariesCurveLoops = boundaries.Select(x => CreateFloorBoundariesFromPoints(x))
                .Where(x => x is not null);
            // Keeps loops with at least four curves whose computed area reaches the minimum.
            FlatBoundaries = boundariesCurveLoops.Where(x => x.Count() >= 4).Where(x =>
                ExporterIFCUtils.ComputeAreaOfCurveLoops(new List<CurveLoop> { x }) >= _minContourArea
            ).ToList();

            // Filter out duplicate curveloops
            var filteredBoundaries = new List<CurveLoop>();
            foreach (var cLoop in FlatBoundaries)
            {
                double val = ExporterIFCUtils.ComputeAreaOfCurveLoops(new List<CurveLoop> { cLoop });
                bool result = val > _minContourArea;
                if (result)
                {
                    filteredBoundaries.Add(cLoop);
                }
            }

            // Loops whose lengths round to the same tenth count as one; for lengths 12.34 and
            // 12.31 both give 12.3, so only the first loop is kept.
            FlatBoundaries = filteredBoundaries.GroupBy(x => Math.Round(x.GetExactLength(), 1)).Select(x => x.First())
                .ToList();
        }

        private static IEnumerable<IEnumerable<XYZ>> GetMeshBoundariesPoints(Mesh mesh)
        {
            var edges = Enumerable.Range(0, mesh.NumTriangles)
                .Select(x => mesh.get_Triangle(x))
                .SelectMany(x => new[]
                {
                    new MeshEdge(x.get_Index(0), x.get_Vertex(0), x.get_Index(1), x.get_Vertex(1)),
                    new MeshEdge(x.get_Index(1), x.get_Vertex(1), x.get_Index(2), x.get_Vertex(2)),
                    new MeshEdge(x.get_Index(2), x.get_Vertex(2), x.get_Index(0), x.get_Vertex(0)),
                });

            // An interior edge is listed once by each of its two triangles, usually in opposite
            // directions; since MeshEdge equality ignores direction, such groups have two members
            // and only single-use edges remain.
            var boundaryEdges = edges.GroupBy(x => x)
                .Where(x => x.Count().Equals(1))
                .Select(x => x.Key)
                .ToList();

            var visitedEdges = new HashSet<MeshEdge>();

            var loops = new List<IEnumerable<XYZ>>();
            // Each GetBoundaryPoints call adds the edges it walks to visitedEdges, and removing
            // them from the list makes the next call start at an edge not yet used.
            while (visitedEdges.Count < boundaryEdges.Count)
            {
                loops.Add(GetBoundaryPoints(boundaryEdges, visitedEdges));

                boundaryEdges.RemoveAll(visitedEdges.Contains);
            }

            // Chains of fewer than four points cannot form a loop of at least four curves and are
            // discarded.
            return loops.Where(x => x.Count() >= 4);
        }

        private static IEnumerable<XYZ> GetBoundaryPoints(IList<MeshEdge> boundaryEdges, HashSet<MeshEdge> visitedEdges)
        {
            var path = new List<XYZ>(boundaryEdges.Count);
            visitedEdges.Add(boundaryEdges.First());
            var currentPointIndex = boundaryEdges.First().StartVertexIndex;
            path.Add(boundaryEdges.First().StartVertex);

            do
            {
                // Takes the first unused edge touching the current vertex index, in either
                // direction, and steps to its other end.
                var edge = boundaryEdges.Where(x => !visitedEdges.Contains(x)).FirstOrDefault(x =>
                    x.StartVertexIndex == currentPointIndex || x.EndVertexIndex == currentPointIndex);
                // When no unused edge touches the current vertex, the chain ends and the points
                // gathered so far are returned.
                if (edge == null) return path;
                visitedEdges.Add(edge);
                var useStartVertex = edge.StartVertexIndex == currentPointIndex;
                currentPointIndex = useStartVertex ? edge.EndVertexIndex : edge.StartVertexIndex;
                var nextPoint = useStartVertex ? edge.EndVertex : edge.StartVertex;
                path.Add(nextPoint);
            } while (visitedEdges.Count < boundaryEdges.Count);

            return path;
        }

        private CurveLoop CreateFloorBoundariesFromPoints(IList<XYZ> points)
        {
            var curveLoop = new CurveLoop();
            var flatPoints = FilterClosestPoints(points);
            for (var i = 0; i < flatPoints.Count; i++)
            {
                // The last point links back to index 0 so the loop closes.
                var nextIndex = i.Equals(flatPoints.Count-1) ? 0 : i + 1;
                curveLoop.Append(Line.CreateBound(
                    flatPoints[i], flatPoints[nextIndex])
                );
            }

            // Returns null for open loops or loops under four curves; the caller filters nulls
            // out.
            if (curveLoop.IsOpen() || curveLoop.Count() < 4) return null;
            return curveLoop;
        }

        private IList<XYZ> FilterClosestPoints(IList<XYZ> points)
        {
            // The first point is compared with itself on the first pass, giving length 0, so it is
            // not added twice.
            var shortPointsFiltered = new List<XYZ> { points.First() };

            foreach (var point in points)
            {
                var length = (point - shortPointsFiltered.Last()).GetLength();
                var result = length > _doc.Application.ShortCurveTolerance;
                if (result)
                {
                    shortPointsFiltered.Add(point);
                }
            }

            // Drops trailing points lying within tolerance of the first point, so the closing
            // segment is not too short.
            while ((shortPointsFiltered.Last() - shortPointsFiltered.First()).GetLength() <
                   _doc.Application.ShortCurveTolerance)
                shortPointsFiltered.Remove(shortPointsFiltered.Last());

            return shortPointsFiltered;
        }

        private class MeshEdge
        {
            public MeshEdge(uint startVertexIndex, XYZ startVertex, uint endVertexIndex, XYZ endVertex)
            {
                StartVertexIndex = startVertexIndex;
                StartVertex = startVertex;
                EndVertexIndex = endVertexIndex;
                EndVertex = endVertex;
            }

            public uint StartVertexIndex { get; }
            public uint EndVertexIndex { get; }
            public XYZ StartVertex { get; }
            public XYZ EndVertex { get; }

            public override int GetHashCode()
            {
                // The product of the two indices is the same in either order, so reversed edges
                // hash alike, matching Equals.
                var hash = (int)(StartVertexIndex * EndVertexIndex) * 17;
                return hash;
            }

            public override bool Equals(object obj)
            {
                var other = (MeshEdge)obj;
                return ((StartVertexIndex == other.EndVertexIndex && EndVertexIndex == other.StartVertexIndex) ||
                        (StartVertexIndex == other.StartVertexIndex && EndVertexIndex == other.EndVertexIndex));
            }
        }
    }
}
