/*
 * Slices a topography's top mesh surfaces at a given elevation into segments that lie on that
 * level. Init puts every triangle of the top meshes into an R-tree and must run before Split,
 * which would otherwise dereference a null tree. Split queries the tree with a thin band around
 * the elevation and cuts each triangle it finds into one crossing segment, or into all its edges
 * when the triangle lies flat on the level. It then drops repeated segments and hands the rest to
 * the lines collector for grouping.
 */
using Rectangle = RTree.Rectangle;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Common.Compareres;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.LinesCollectorNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.TopographySplitterNS
{
    internal class TopographySplitter:ITopographySplitter
    {
        private readonly ILinesCollector _linesCollector;
        private readonly IRectangleCreator _rectangleCreator;

        /// <summary>
        /// Spatial index over the top-mesh triangles; it is null until Init runs and is rebuilt on
        /// each Init.
        /// </summary>
        private RTree<MeshTriangle> _rTree;

        public TopographySplitter(ILinesCollector linesCollector, IRectangleCreator rectangleCreator)
        {
            _linesCollector = linesCollector;
            _rectangleCreator = rectangleCreator;
        }
        public List<List<(XYZ,XYZ)>> Split(double elevation)
        {
            var rectangle = CreateRectangleAtElevation(elevation);
            var meshTriangles = GetMeshTriangles(rectangle);
            var lines = CollectLines(meshTriangles,elevation);
            return _linesCollector.Collect(lines);
        }

        private IList<(XYZ, XYZ)> CollectLines(IList<MeshTriangle> meshTriangles, double elevation)
        {
            var lines = meshTriangles
                .SelectMany(s => SplitMeshTriangleAtElevation(s, elevation))
                .ToList();
            // Neighbouring triangles that share an edge on the level, or a crossing on a shared
            // edge, emit the same segment, so repeats are removed before grouping.
            return IoCContainer.LineEqualityComparer.Distinct(lines);
        }

        private IList<(XYZ, XYZ)> SplitMeshTriangleAtElevation(MeshTriangle meshTriangle, double elevation)
        {
            var points = Enumerable.Range(0, 3).Select(meshTriangle.get_Vertex).ToList();
            var lines = CollectLinesFromMeshTriangle(meshTriangle);

            // A triangle whose three vertices are all within 0.01 of the level lies on it, so all
            // its non-degenerate edges become segments.
            if (points.All(x => Math.Abs(x.Z - elevation) < 0.01))
            {
                return lines.Select(s => (s.GetEndPoint(0), s.GetEndPoint(1))).ToList();
            }

            var interPoints = GetInterPoints(lines, elevation);
            // Only exactly two distinct points form a segment. A triangle that only touches the
            // level at one vertex gives a single point and yields nothing.
            if (interPoints.Count != 2)
            {
                return new List<(XYZ, XYZ)>(); 
            }
            return new List<(XYZ, XYZ)>() { (interPoints[0],interPoints[1])};
        }

        

        private IList<XYZ> GetInterPoints(IList<Line> lines, double elevation)
        {
            return lines.SelectMany(x => SplitLineAtElevation(x, elevation)).Where(x => x != null).Distinct(new XYZComparer(0.02)) .ToList();
        }

        private IEnumerable<XYZ> SplitLineAtElevation(Line line, double elevation)
        {
            var points= Enumerable.Range(0,2).Select(line.GetEndPoint).ToList();
            var zElevation = points.Select(s => s.Z).ToList();
            // Endpoints within 0.02 of the level are returned unchanged. Both edges meeting at
            // such a vertex report it, and the 0.02 comparer in GetInterPoints merges the two.
            var intersectionPoint = points.Where(x => Math.Abs(x.Z - elevation) < 0.02).ToList();
            if (intersectionPoint.Any())
            {
                return intersectionPoint;
            }
            if (zElevation.All(x => x > elevation + 0.02) || zElevation.All(x => x < elevation - 0.02))
            {
                return new List<XYZ>();
            }

            // With end heights 10 and 14 and elevation 11, distance is 0.25. Since Direction is a
            // unit vector, the returned point lies a quarter of the way along the edge from the
            // first endpoint.
            var distance = (elevation - zElevation[0]) / (zElevation[1] - zElevation[0]);
            // Crossings beyond either end of the edge are dropped; endpoints on the level are
            // only reported through the 0.02 tolerance check above.
            if (distance<0)
            {
                return new List<XYZ>();
            }
            if (distance>1)
            {
                return new List<XYZ>();
            }
            return new List<XYZ>() { line.GetEndPoint(0) + line.Length * distance * line.Direction };
        }

        private IList<Line> CollectLinesFromMeshTriangle(MeshTriangle meshTriangle)
        {
            var lines = new List<Line>();
            for (int i = 0; i < 3; i++)
            {

                // Wraps the last vertex back to the first, giving edges 0-1, 1-2 and 2-0.
                var index = i == 2 ? 0 : i + 1;

                var start = meshTriangle.get_Vertex(i);
                var end = meshTriangle.get_Vertex(index);
                // Vertices closer than 0.005 are not turned into a bound line, so such an edge
                // adds no crossing.
                if (start.DistanceTo(end) < 0.005)
                {
                    continue;
                }

                lines.Add((Line.CreateBound(start,end)));
            }

            return  lines;
        }

        private IList<MeshTriangle> GetMeshTriangles(Rectangle rectangle)
        {
            return  _rTree.Intersects(rectangle);
        }


        private Rectangle CreateRectangleAtElevation(double elevation)
        {
            var rect = _rTree.getBounds();
            if (rect is not null)
            {
                // Keeps the tree's full extent in the first two dimensions and narrows the third
                // to elevation ± 0.007. The query then returns the triangles whose stored
                // rectangles reach that band.
                return new Rectangle(rect.get(0).Value.min, rect.get(1).Value.min, rect.get(0).Value.max, rect.get(1).Value.max, (float)(elevation - 0.007), (float)(elevation + 0.007));
            }

            // When the tree reports no bounds, null is used as the query rectangle.
            return null;
        }

        public void Init(ITopoElement topo)
        {
            var meshes = topo.GetTopMeshes();
            _rTree = CreateRtreeFromMesh(meshes);
        }

        private RTree<MeshTriangle> CreateRtreeFromMesh(IList<Mesh> meshes)
        {
            RTree<MeshTriangle> rtree = new();
            foreach (var mesh in meshes)
            {
                for (int i = 0; i < mesh.NumTriangles; i++)
                {
                    var triangle = mesh.get_Triangle(i);
                    // Each triangle is stored under the rectangle that the rectangle creator
                    // builds for it, and the elevation-band query matches against that rectangle.
                    rtree.Add(_rectangleCreator.GetRectangle(triangle), triangle);
                }
            }

            return rtree;
        }
    }
}
