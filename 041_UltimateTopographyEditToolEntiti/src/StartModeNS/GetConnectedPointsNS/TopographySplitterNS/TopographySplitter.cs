/*
 * Cuts a topography surface at a horizontal level and returns the resulting segments as nested
 * lists produced by the lines collector. Init must run before Split, because it builds the R-tree
 * that indexes each triangle of the top meshes by its rectangle. Split queries that tree with a
 * thin slab around the elevation and intersects each candidate triangle's edges with the level. It
 * then removes duplicate segments and passes the rest to the collector. A tolerance of 0.01
 * decides whether a point lies on the level, and edges shorter than 0.05 are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.Compareres;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.LinesCollectorNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.TopographySplitterNS
{
    internal class TopographySplitter : ITopographySplitter
    {
        private readonly ILinesCollector _linesCollector;
        private readonly IRectangleCreator _rectangleCreator;
        /// <summary>
        /// Unset until Init runs, so Split depends on Init having been called first.
        /// </summary>
        private RTree.RTree<MeshTriangle> _rTree;

        public TopographySplitter(ILinesCollector linesCollector, IRectangleCreator rectangleCreator)
        {
            _linesCollector = linesCollector;
            _rectangleCreator = rectangleCreator;
        }

        public List<List<(XYZ, XYZ)>> Split(double elevation)
        {
            var rectangle = CreateRectangleAtElevation(elevation);
            var meshTriangles = GetMeshTriangles(rectangle);
            var lines = CollectLines(meshTriangles, elevation);
            return _linesCollector.Collect(lines);
        }

        private IList<(XYZ, XYZ)> CollectLines(IList<MeshTriangle> meshTriangles, double elevation)
        {
            var result = meshTriangles
                .SelectMany(s => SplitMeshTriangleAtElevation(s, elevation))
                .ToList();
            // Adjacent triangles sharing an edge can each produce the same segment, so duplicates
            // are removed before collecting.
            return IoCContainer.LineEqualityComparer.Distinct(result);
        }

        private IList<(XYZ, XYZ)> SplitMeshTriangleAtElevation(MeshTriangle meshTriangle, double elevation)
        {
            var truly = Enumerable.Range(0, 3).Select(meshTriangle.get_Vertex).ToList();
            var lines = CollectLinesFromMeshTriangle(meshTriangle);
            // When all three vertices are within 0.01 of the level, the whole triangle lies on it,
            // so each of its non-degenerate edges becomes a segment.
            if (truly.All(x => Math.Abs(x.Z - elevation) < 0.01))
            {
                return lines.Select(s => (s.GetEndPoint(0), s.GetEndPoint(1))).ToList();
            }
            var result = GetInterPoints(lines, elevation);
            // Only exactly two distinct points form a segment. For example, vertices at z=0, 2 and
            // 4 cut at elevation 1 cross edges 0–2 and 4–0 but not 2–4, which gives two points. A
            // triangle touching the level at one vertex gives one point and is skipped.
            if (result.Count != 2)
            {
                return new List<(XYZ, XYZ)>();
            }
            return new List<(XYZ, XYZ)>() { (result[0], result[1]) };
        }

        private IList<XYZ> GetInterPoints(IList<Line> lines, double elevation)
        {
            var truly = lines
                .SelectMany(x => SplitLineAtElevation(x, elevation))
                .Where(x => x != null);
            // A vertex on the level is reported by both edges that meet there, so points within
            // 0.01 are merged.
            return truly.Distinct(new XYZComparer(0.01)).ToList();
        }

        private IEnumerable<XYZ> SplitLineAtElevation(Line line, double elevation)
        {
            var truly = Enumerable.Range(0, 2).Select(line.GetEndPoint).ToList();
            var z = truly.Select(s => s.Z).ToList();
            var truly2 = truly.Where(x => Math.Abs(x.Z - elevation) < 0.01).ToList();
            if (truly2.Any())
            {
                return truly2;
            }
            if (z.All(x => x > elevation + 0.01) || z.All(x => x < elevation - 0.01))
            {
                return new List<XYZ>();
            }
            // For example, z0=2, z1=6 and elevation 3 give coeff 0.25, so the point lies a quarter
            // of the way from endpoint 0. Length times Direction spans the whole edge.
            var coeff = (elevation - z[0]) / (z[1] - z[0]);
            // A crossing beyond either end of the edge is dropped; endpoints on the level are
            // only reported through the 0.01 tolerance check above.
            if (coeff > 1)
            {
                return new List<XYZ>();
            }
            if (coeff < 0)
            {
                return new List<XYZ>();
            }
            return new List<XYZ>() { line.GetEndPoint(0) + line.Length * coeff * line.Direction };
        }

        private IList<Line> CollectLinesFromMeshTriangle(MeshTriangle meshTriangle)
        {
            var result = new List<Line>();
            for (var i = 0; i < 3; i += 1)
            {
                // Wraps index 2 back to 0, so the edges are 0–1, 1–2 and 2–0.
                var next = i == 2 ? 0 : i + 1;
                var start = meshTriangle.get_Vertex(i);
                var end = meshTriangle.get_Vertex(next);
                // Near-coincident vertices would make a degenerate line, so that edge is skipped.
                if (start.DistanceTo(end) < 0.05)
                {
                    continue;
                }
                result.Add(Line.CreateBound(start, end));
            }
            return result;
        }


        private IList<MeshTriangle> GetMeshTriangles(RTree.Rectangle rectangle)
        {
            return _rTree.Intersects(rectangle);
        }

        private RTree.Rectangle CreateRectangleAtElevation(double elevation)
        {
            var bounds = _rTree.getBounds();
            if (bounds is null)
            {
                return null;
            }
            // Spans the tree's full extent in dimensions 0 and 1 and a slab of ±0.00139 in Z. Only
            // triangles whose rectangles reach that slab are returned as candidates.
            return new RTree.Rectangle(bounds.get(0).Value.min, bounds.get(1).Value.min,
                bounds.get(0).Value.max, bounds.get(1).Value.max,
                (float)(elevation - 0.00139), (float)(elevation + 0.00139));
        }

        public void Init(ITopoElement topo)
        {
            var meshes = topo.GetTopMeshes();
            _rTree = CreateRtreeFromMesh(meshes);
        }

        private RTree.RTree<MeshTriangle> CreateRtreeFromMesh(IList<Mesh> meshes)
        {
            var result = new RTree.RTree<MeshTriangle>();
            foreach (var mesh in meshes)
            {
                for (var i = 0; i < mesh.NumTriangles; i += 1)
                {
                    var meshTriangle = mesh.get_Triangle(i);
                    // Each triangle is stored under the rectangle the creator builds for it, which
                    // the elevation slab query is later tested against.
                    result.Add(_rectangleCreator.GetRectangle(meshTriangle), meshTriangle);
                }
            }
            return result;
        }
    }
}
