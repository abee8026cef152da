/*
 * Finds the outer edges of a Revit topography mesh and returns them as chains of Revit lines. Each
 * triangle gives its three edges as MeshBorder objects, compared by vertex index in either
 * direction. An edge shared by two triangles therefore appears twice, and keeping only the edges
 * that occur once leaves the boundary. OrderPointsSet then groups these boundary segments into
 * connected chains, using an R-tree to find neighbours, and each chain becomes a list of lines
 * with segments below the project minimum length skipped. GetAllCurves instead returns every
 * distinct mesh edge as a line.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RTree;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ProjectToleranceNS;
using UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.LinesCollectorNS;
using UltimateTopographyEditTool.Entities.StartModeNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS
{
    internal class TopoBordersThroughIndexes : ITopoBordersAnalyser
    {
        private readonly ILinesCollector _linesCollector;
        /// <summary>
        /// Supplies MinLineLength, which GetLine uses to drop segments that are too short.
        /// </summary>
        private readonly IProjectTolerance _projectTolerance;

        public TopoBordersThroughIndexes(ILinesCollector linesCollector, IProjectTolerance projectTolerance)
        {
            _linesCollector = linesCollector;
            _projectTolerance = projectTolerance;
        }

        public IList<List<Line>> GetBorders(TopographySurface topo)
        {
            // Takes the first Mesh in the surface geometry read with default Options; a surface
            // without one yields an empty list.
            Mesh mesh = GetMesh(topo);

            if (mesh is not null)
            {
                return GetBorders(mesh);
            }

            return new List<List<Line>>();
        }

        public IList<List<Line>> GetBorders(Mesh mesh)
        {
            if (mesh is not null)
            {
                IList<MeshBorder> allBorders = CollectBorders(mesh);
                // Keeps only edges whose equality group has exactly one member, which are the
                // edges not shared with a neighbouring triangle.
                IList<MeshBorder> distinctBorders = DistinctBorders(allBorders);
                IList<(XYZ pt1, XYZ pt2)> distinctSetOfPoints = GetSetOfpoints(distinctBorders);
                // A chain whose segments are all shorter than MinLineLength becomes an empty list
                // and is removed by the Where filter.
                return CollectSets(distinctSetOfPoints)
                    .Select(ConnectPoints)
                    .Where(x =>  x.Any())
                    .ToList();
            }

            return new List<List<Line>>();
        }

        public IList<Line> GetAllCurves(TopographySurface topo)
        {
            Mesh mesh = GetMesh(topo);
            if (mesh is not null)
            {
                // Distinct uses MeshBorder equality, so a shared edge is kept once here. Edges
                // shorter than the fixed 0.328 threshold in MeshBorder.GetLine are dropped; the
                // project tolerance is not used on this path.
                return CollectBorders(mesh)
                    .Distinct()
                    .ToList()
                    .Select(s => s.GetLine())
                    .Where(x => x != null)
                    .ToList();
            }

            return new List<Line>();
        }

        public IList<Line> GetAllCurves(Mesh mesh)
        {
            if (mesh is not null)
            {
                return CollectBorders(mesh)
                    .Distinct()
                    .ToList()
                    .Select(s => s.GetLine())
                    .Where(x => x != null)
                    .ToList();
            }

            return new List<Line>();
        }

        /// <summary>
        /// Opposite of DistinctBorders: it returns edges that occur more than once, which are the
        /// interior edges, including both copies of each.
        /// </summary>
        private List<MeshBorder> NonDistinctBorders(IList<MeshBorder> allBorders)
            => allBorders
            .GroupBy(x => x)
            .Where(x => x.Count() != 1)
            .SelectMany(s => s.ToList())
            .ToList();

        private IList<List<(XYZ pt1, XYZ pt2)>> CollectSets(
            IList<(XYZ pt1, XYZ pt2)> distinctSetOfPoints)
            => OrderPointsSet(distinctSetOfPoints);

        private IList<(XYZ pt1, XYZ pt2)> GetSetOfpoints(
            IList<MeshBorder> distinctBorders)
            => distinctBorders
            .Select(s => s.GetPoints())
            .ToList();

        private List<Line> ConnectPoints(List<(XYZ pt1, XYZ pt2)> arg)
            => arg
            .Select(GetLine)
            .Where(x => x != null)
            .ToList();

        /// <summary>
        /// Returns null below MinLineLength, and ConnectPoints filters those nulls out.
        /// </summary>
        private Line GetLine((XYZ pt1, XYZ pt2) arg)
        {
            if (arg.pt1.DistanceTo(arg.pt2) >= _projectTolerance.MinLineLength)
            {
                return Line.CreateBound(arg.pt1, arg.pt2);
            }

            return null;
        }

        private IList<MeshBorder> DistinctBorders(IList<MeshBorder> allBorders)
            => allBorders
            .GroupBy(x => x)
            .Where(x => x.Count() == 1)
            .SelectMany(s => s.ToList())
            .ToList();

        /// <summary>
        /// Yields 3 × NumTriangles edges, with each interior edge present twice, once from each
        /// adjacent triangle.
        /// </summary>
        private IList<MeshBorder> CollectBorders(Mesh mesh)
            => Enumerable
            .Range(0, mesh.NumTriangles)
            .Select(mesh.get_Triangle)
            .SelectMany(CollectMeshBorders)
            .ToList();

        private IEnumerable<MeshBorder> CollectMeshBorders(MeshTriangle meshTriangle)
            => Enumerable
            .Range(0, 3)
            .Select(s => new MeshBorder(meshTriangle, s));

        private Mesh GetMesh(TopographySurface topo)
            => topo.get_Geometry(new Options())
            .FirstOrDefault(x => x is Mesh)
            as Mesh;

        /// <summary>
        /// Grows one chain at a time, starting from an arbitrary segment. It first tries to extend
        /// the tail and then the head, reversing a segment when needed so that points stay
        /// end-to-start. When neither end can be extended, the chain is closed and a new one starts
        /// from any remaining segment.
        /// </summary>
        private IList<List<(XYZ, XYZ)>> OrderPointsSet(IList<(XYZ, XYZ)> iniCurves)
        {
            List<List<(XYZ, XYZ)>> result = new List<List<(XYZ, XYZ)>>();
            List<(XYZ, XYZ)> resCurves = new List<(XYZ, XYZ)>();
            HashSet<(XYZ, XYZ)> curves = new(iniCurves);
            resCurves.Add(curves.First());
            curves.Remove(resCurves.First());
            // The tree holds every segment, including ones already used; the curves.Contains
            // filter below skips segments that are already consumed.
            RTree<(XYZ, XYZ)> _rTree = CreateRtreeFromCurves(iniCurves.ToList());

            while (curves.Count > 0)
            {
                var last = resCurves.Last();
                var rect = IoCContainer.RectangleCreator.CreateRectangleFromPoints(new List<XYZ> { last.Item2 });
                // The candidates are segments whose rectangles intersect the one built around the
                // tail point; a real match must also lie within 0.01 of that point.
                var rtreeItemsStart = _rTree.Intersects(rect).Where(curves.Contains).ToList();
                (XYZ, XYZ) itemStart = rtreeItemsStart.FirstOrDefault(x => x.Item1.DistanceTo(last.Item2) < 0.01);
                // FirstOrDefault returns a default tuple whose items are null, so a null Item1
                // means no match was found.
                if (itemStart.Item1 != null)
                {
                    resCurves.Add(itemStart);
                    curves.Remove(itemStart);
                }
                else
                {
                    // Example: the tail ends at (1,0) and the candidate is ((1,1),(1,0)), so it is
                    // appended reversed as ((1,0),(1,1)).
                    itemStart = rtreeItemsStart.FirstOrDefault(x => x.Item2.DistanceTo(last.Item2) < 0.01);
                    if (itemStart.Item1 != null)
                    {
                        resCurves.Add((itemStart.Item2, itemStart.Item1));
                        curves.Remove(itemStart);
                    }
                    else
                    {
                        // Tail extension failed, so this looks for a segment that meets the
                        // chain's first point and prepends it.
                        var rectFirst = IoCContainer.RectangleCreator.CreateRectangleFromPoints(new List<XYZ> { resCurves.First().Item1 });
                        var rtreeItemsEnd = _rTree.Intersects(rectFirst).Where(curves.Contains).ToList();
                        (XYZ, XYZ) itemEnd = rtreeItemsEnd.FirstOrDefault(x => x.Item2.DistanceTo(resCurves.First().Item1) < 0.01);
                        if (itemEnd.Item1 != null)
                        {
                            resCurves.Insert(0, itemEnd);
                            curves.Remove(itemEnd);
                        }
                        else
                        {
                            itemEnd = rtreeItemsEnd.FirstOrDefault(x => x.Item1.DistanceTo(resCurves.First().Item1) < 0.01);
                            if (itemEnd.Item1 != null)
                            {
                                // A segment whose start touches the head is reversed, so its end
                                // meets the head's start.
                                resCurves.Insert(0, (itemEnd.Item2, itemEnd.Item1));
                                curves.Remove(itemEnd);
                            }
                            else
                            {
                                // Neither end can be extended, so the chain is complete and a new
                                // one is seeded from an arbitrary unused segment.
                                result.Add(resCurves);
                                var newCurve = curves.First();
                                resCurves = new List<(XYZ, XYZ)>();
                                resCurves.Add(newCurve);
                                curves.Remove(newCurve);
                            }
                        }
                    }
                }
            }
            // The chain in progress is only stored here, after the loop ends.
            result.Add(resCurves);
            return result.Select(s => s.ToList()).ToList();
        }

        private RTree<(XYZ, XYZ)> CreateRtreeFromCurves(IList<(XYZ, XYZ)> curveList, double tolerance = 0.1)
        {
            RTree<(XYZ, XYZ)> rtree = new ();
            foreach ((XYZ, XYZ) curve in curveList)
            {
                // Each segment is indexed by a rectangle spanning both of its endpoints.
                RTree.Rectangle rect = IoCContainer.RectangleCreator.CreateRectangleFromPoints(new List<XYZ>
                {
                    curve.Item1,
                    curve.Item2
                });
                rtree.Add(rect, curve);
            }

            return rtree;
        }

        /// <summary>
        /// One directed edge of a mesh triangle. It stores both the vertex indexes, which are used
        /// for identity, and the coordinates, which are used for geometry.
        /// </summary>
        private class MeshBorder
        {
            private readonly IList<XYZ> _points;
            private readonly IList<uint> _indexes;

            public MeshBorder(
                MeshTriangle meshTriangle, int index)
            {
                // Index 0, 1 and 2 give the edges 0→1, 1→2 and 2→0, which cover the whole
                // triangle.
                int nextIndex = index == 2
                    ? 0 : index + 1;

                _indexes = GetIndexes(meshTriangle, index, nextIndex);
                _points = GetPoints(meshTriangle, index, nextIndex);
            }

            private IList<XYZ> GetPoints(
                MeshTriangle meshTriangle,
                int index,
                int nextIndex)
                => new[]
                {
                meshTriangle.get_Vertex(index),
                meshTriangle.get_Vertex(nextIndex),
                }.ToList();

            private IList<uint> GetIndexes(
                MeshTriangle meshTriangle,
                int index,
                int nextIndex)
                => new[]
                {
                meshTriangle.get_Index(index),
                meshTriangle.get_Index(nextIndex),
                }.ToList();

            public override bool Equals(object obj)
            {
                if (obj is MeshBorder meshTriangleBorder)
                {
                    // The comparison ignores direction: indexes {4,7} equal {7,4}, so the two
                    // triangles sharing an edge produce equal borders.
                    return _indexes.All(x => meshTriangleBorder._indexes.Any(y => y.Equals(x)));
                }

                return false;
            }

            /// <summary>
            /// A product of the indexes is the same in either order, so equal borders hash alike;
            /// for example, 4*7 = 28. The uint product is cast to int.
            /// </summary>
            public override int GetHashCode()
                => (int)_indexes
                .Aggregate((x, y) => x * y);

            public (XYZ pt1, XYZ pt2) GetPoints()
                => (_points[0], _points[1]);

            public Line GetLine()
            {
                // A fixed 0.328 length threshold, separate from the project's MinLineLength.
                if (_points[0].DistanceTo(_points[1]) >= 0.328)
                {
                    return Line.CreateBound(_points[0], _points[1]);
                }

                return null;
            }
        }
    }
}
