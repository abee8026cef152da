/*
 * Finds the outer boundary of a topography mesh and returns it as chains of Revit lines. Each
 * triangle contributes three edges keyed by their two mesh vertex indexes. Edges used by exactly
 * one triangle are kept as boundary edges, turned into point pairs, and stitched into connected
 * chains. The stitching looks up neighbours in an R-tree of segment bounding rectangles. Each
 * chain then becomes lines no shorter than the project's minimum line length, and empty chains are
 * dropped.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ProjectToleranceNS;
using UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.LinesCollectorNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS
{
    /// <summary>
    /// Finds borders by comparing vertex indexes rather than coordinates, so an edge is recognised
    /// as shared even though each triangle reports it separately.
    /// </summary>
    internal class TopoBordersThroughIndexes : ITopoBordersAnalyser
    {
        private readonly ILinesCollector _linesCollector;
        /// <summary>
        /// Supplies MinLineLength, which sets the shortest segment kept in the returned chains.
        /// </summary>
        private readonly IProjectTolerance _projectTolerance;

        public TopoBordersThroughIndexes(ILinesCollector linesCollector,IProjectTolerance projectTolerance)
        {
            _linesCollector = linesCollector;
            _projectTolerance = projectTolerance;
        }

        /// <summary>
        /// Returns an empty list when the element's geometry contains no Mesh.
        /// </summary>
        public IList<List<Line>> GetBorders(TopographySurface topo)
        {
            var mesh = GetMesh(topo);
            if (mesh == null)
            {
                return new List<List<Line>>();
            }

            return GetBorders(mesh);
        }

        public IList<List<Line>> GetBorders(Mesh mesh)
        {
            if (mesh == null)
            {
                return new List<List<Line>>();
            }

            // Every triangle contributes three edges, so an interior edge appears twice, once from
            // each neighbouring triangle.
            var allBorders = CollectBorders(mesh);
            // Keeping only edges that occur once leaves the open boundary. Shared edges occur
            // twice and are discarded.
            var distinctBorders = DistinctBorders(allBorders);
            var setOfpoints = GetSetOfpoints(distinctBorders);
            var collectedSets = CollectSets(setOfpoints);
            // A chain whose segments are all shorter than MinLineLength yields no lines and is
            // removed.
            var takenLines = collectedSets.Select(ConnectPoints).Where(x => x.Any()).ToList();
            return takenLines;
        }

        public IList<Line> GetAllCurves(TopographySurface topo)
        {
            var mesh = GetMesh(topo);
            if (mesh == null)
            {
                return new List<Line>();
            }

            // Distinct merges the two copies of each interior edge, so every mesh edge appears
            // once. MeshBorder.GetLine drops edges shorter than 0.0001 using its own fixed
            // threshold, not the project tolerance.
            var takenLines = CollectBorders(mesh).Distinct().ToList()
                .Select(s => s.GetLine()).Where(x => x != null).ToList();
            return takenLines;
        }

        public IList<Line> GetAllCurves(Mesh mesh)
        {
            if (mesh == null)
            {
                return new List<Line>();
            }

            var takenLines = CollectBorders(mesh).Distinct().ToList()
                .Select(s => s.GetLine()).Where(x => x != null).ToList();
            return takenLines;
        }

        /// <summary>
        /// Returns every copy of each edge shared by more than one triangle, the complement of
        /// DistinctBorders.
        /// </summary>
        private List<MeshBorder> NonDistinctBorders(IList<MeshBorder> allBorders)
        {
            var distinctBorders = allBorders.GroupBy(x => x).Where(x => x.Count() != 1).SelectMany(s => s.ToList())
                .ToList();
            return distinctBorders;
        }

        private IList<List<(XYZ, XYZ)>> CollectSets(IList<(XYZ, XYZ)> distinctSetOfPoints)
        {
            return OrderPointsSet(distinctSetOfPoints);
        }

        private IList<(XYZ, XYZ)> GetSetOfpoints(IList<MeshBorder> distinctBorders)
        {
            return distinctBorders.Select(s => s.GetPoints()).ToList();
        }

        private List<Line> ConnectPoints(List<(XYZ, XYZ)> arg)
        {
            var takenLines = arg.Select(GetLine).Where(x => x != null).ToList();
            return takenLines;
        }

        /// <summary>
        /// Returns null instead of a line when the two points are closer than MinLineLength.
        /// Callers filter these nulls out.
        /// </summary>
        private Line GetLine((XYZ, XYZ) arg)
        {
            var distance = arg.Item1.DistanceTo(arg.Item2);
            if (distance >= _projectTolerance.MinLineLength)
            {
                var result = Line.CreateBound(arg.Item1, arg.Item2);
                return result;
            }

            return null;
        }

        /// <summary>
        /// GroupBy relies on MeshBorder equality, so edge (5,9) from one triangle and edge (9,5)
        /// from its neighbour fall into the same group of two.
        /// </summary>
        private IList<MeshBorder> DistinctBorders(IList<MeshBorder> allBorders)
        {
            var distinctBorders = allBorders.GroupBy(x => x).Where(x => x.Count() == 1).SelectMany(s => s.ToList())
                .ToList();
            return distinctBorders;
        }

        private IList<MeshBorder> CollectBorders(Mesh mesh)
        {
            // NumTriangles is cast to int for Enumerable.Range. With n triangles the result holds
            // 3n edges.
            var borders = Enumerable.Range(0, (int)mesh.NumTriangles).Select(s => mesh.get_Triangle(s))
                .SelectMany(CollectMeshBorders).ToList();
            return borders;
        }

        private IEnumerable<MeshBorder> CollectMeshBorders(MeshTriangle meshTriangle)
        {
            return Enumerable.Range(0, 3).Select(s => new MeshBorder(meshTriangle, s));
        }

        /// <summary>
        /// Uses default geometry Options and takes the first Mesh found. Returns null when there is
        /// none.
        /// </summary>
        private Mesh GetMesh(TopographySurface topo)
        {
            var geometryElements = topo.get_Geometry(new Options());
            var mesh = geometryElements.FirstOrDefault(x => x is Mesh) as Mesh;
            return mesh;
        }

        /// <summary>
        /// One triangle edge, keeping both its vertex indexes (used for equality) and its
        /// coordinates (used for output).
        /// </summary>
        private class MeshBorder
        {
            private readonly IList<XYZ> _points;
            private readonly IList<uint> _indexes;

            public MeshBorder(MeshTriangle meshTriangle, int index)
            {
                // Edge k runs from vertex k to the next vertex, wrapping 2 back to 0. A triangle
                // therefore yields edges 0-1, 1-2 and 2-0.
                var nextIndex = index == 2 ? 0 : index + 1;
                _indexes = GetIndexes(meshTriangle, index, nextIndex);
                _points = GetPoints(meshTriangle, index, nextIndex);
            }

            private IList<XYZ> GetPoints(MeshTriangle meshTriangle, int index, int nextIndex)
            {
                return new List<XYZ>()
                {
                    meshTriangle.get_Vertex(index),
                    meshTriangle.get_Vertex(nextIndex)
                };
            }

            private IList<uint> GetIndexes(MeshTriangle meshTriangle, int index, int nextIndex)
            {
                return new List<uint>()
                {
                    meshTriangle.get_Index(index),
                    meshTriangle.get_Index(nextIndex)
                };
            }

            public override bool Equals(object obj)
            {
                if (obj is not MeshBorder meshTriangleBorder)
                {
                    return false;
                }

                // Checks that every index of this edge is also in the other, ignoring order, so
                // (5,9) equals (9,5).
                var equalsIndexes = _indexes.All(x => meshTriangleBorder._indexes.Any(y => y.Equals(x)));
                return equalsIndexes;
            }

            public override int GetHashCode()
            {
                // The product of the two indexes does not depend on order, so both directions of
                // an edge hash alike: 5*9 and 9*5 both give 45. Different edges with equal
                // products, such as (3,15), collide and are separated by Equals.
                var aggregate = (int)_indexes.Aggregate((x, y) => x * y);
                return aggregate;
            }

            public (XYZ, XYZ) GetPoints()
            {
                return (_points[0], _points[1]);
            }

            public Line GetLine()
            {
                var distance = _points[0].DistanceTo(_points[1]);
                if (distance >= 0.0001)
                {
                    var result = Line.CreateBound(_points[0], _points[1]);
                    return result;
                }

                return null;
            }
        }

        /// <summary>
        /// Joins unordered segments into chains whose consecutive segments meet end to start. The
        /// set must hold at least one segment, since First on an empty set throws.
        /// </summary>
        private IList<List<(XYZ, XYZ)>> OrderPointsSet(IList<(XYZ, XYZ)> iniCurves)
        {
            var pointsStorage = new HashSet<(XYZ, XYZ)>(iniCurves);
            var lines = new List<IList<(XYZ, XYZ)>>();
            // The tree indexes each segment by the rectangle around its endpoints, giving a quick
            // candidate list near a point.
            var tree = CreateRtreeFromCurves(iniCurves.ToList());
            var curves = new List<(XYZ, XYZ)>();
            curves.Add(pointsStorage.First());
            pointsStorage.Remove(curves.First());
            while (pointsStorage.Count > 0)
            {
                // Tries to extend the chain at its tail, either directly or with a reversed
                // segment. Failing that, it tries to extend at the head the same way. Only when
                // all four attempts fail is the chain closed.
                var lastSet = curves.Last();

                var (item1, item2) = lastSet;
                var rectangle = IoCContainer.RectangleCreator.CreateRectangleFromPoints(new List<XYZ> { item2 });
                // Removed segments are still in the tree, so candidates are filtered to those not
                // yet used.
                var curveByNextPoint = tree.Intersects(rectangle).Where(pointsStorage.Contains).ToList();
                // The rectangle query only narrows the search. A match needs an endpoint within
                // 0.01 of the chain end.
                var curveOnTheTopPoint = curveByNextPoint.FirstOrDefault(x => x.Item1.DistanceTo(item2) < 0.01);
                // FirstOrDefault returns a tuple with a null Item1 when nothing matched.
                if (curveOnTheTopPoint.Item1 != default)
                {
                    curves.Add(curveOnTheTopPoint);
                    pointsStorage.Remove(curveOnTheTopPoint);
                    continue;
                }

                // A segment stored the other way round, for example (p2,p1) after chain end p1, is
                // appended flipped as (p1,p2) so the chain keeps one direction.
                var swappedCurveOnTheTopPoint = curveByNextPoint.FirstOrDefault(x => x.Item2.DistanceTo(item2) < 0.01);
                if (swappedCurveOnTheTopPoint.Item1 != default)
                {
                    curves.Add((swappedCurveOnTheTopPoint.Item2, swappedCurveOnTheTopPoint.Item1));
                    pointsStorage.Remove(swappedCurveOnTheTopPoint);
                    continue;
                }

                // The tail is a dead end, so the head point is tried next. A segment ending there
                // is inserted at the front unchanged, and one starting there is inserted flipped.
                var theMostTop = curves.First().Item1;
                rectangle = IoCContainer.RectangleCreator.CreateRectangleFromPoints(new List<XYZ> { theMostTop });
                curveByNextPoint = tree.Intersects(rectangle).Where(pointsStorage.Contains).ToList();
                var theMostTopCurveOnASecond = curveByNextPoint.FirstOrDefault(x => x.Item2.DistanceTo(theMostTop) < 0.01);
                if (theMostTopCurveOnASecond.Item1 != default)
                {
                    curves.Insert(0, theMostTopCurveOnASecond);
                    pointsStorage.Remove(theMostTopCurveOnASecond);
                    continue;
                }

                var swappedTheMostTopCurveOnASecond = curveByNextPoint.FirstOrDefault(x => x.Item1.DistanceTo(theMostTop) < 0.01);
                if (swappedTheMostTopCurveOnASecond.Item1 != default)
                {
                    curves.Insert(0, (swappedTheMostTopCurveOnASecond.Item2, swappedTheMostTopCurveOnASecond.Item1));
                    pointsStorage.Remove(swappedTheMostTopCurveOnASecond);
                    continue;
                }

                // Neither end can grow, so this chain is finished and a new one starts from any
                // remaining segment.
                lines.Add(curves);
                curves = new List<(XYZ, XYZ)>();
                var setToAdd = pointsStorage.First();
                curves.Add(setToAdd);
                pointsStorage.Remove(setToAdd);
            }

            // Adds the chain still open when the loop ends. Example: segments (p0,p1), (p2,p1) and
            // (p2,p3) give the single chain (p0,p1), (p1,p2), (p2,p3).
            lines.Add(curves);
            var result = lines.Select(s => s.ToList()).ToList();
            return result;
        }

        /// <summary>
        /// Each segment's rectangle spans its two endpoints, so a query rectangle at either
        /// endpoint finds it.
        /// </summary>
        private RTree<(XYZ, XYZ)> CreateRtreeFromCurves(IList<(XYZ, XYZ)> curveList, double tolerance = 0.1)
        {
            var tree = new RTree<(XYZ, XYZ)>();
            foreach (var curve in curveList)
            {
                var rectangle = IoCContainer.RectangleCreator.CreateRectangleFromPoints(new List<XYZ>
                {
                    curve.Item1,
                    curve.Item2
                });
                tree.Add(rectangle, curve);
            }

            return tree;
        }
    }
}
