/*
 * Extracts the outline of a Revit topography surface as chains of lines, working from the vertex
 * indexes of its mesh triangles. Each triangle is split into three edge objects, and two edges
 * compare equal when they join the same pair of vertex indexes. Edges that occur only once are
 * kept as borders. Their endpoint pairs are indexed in an R-tree and greedily joined end to end
 * into separate chains, flipping a segment when it touches with its far end. GetAllLines instead
 * returns every distinct mesh edge as a line.
 */
using InsertCivilData.Common;
using InsertCivilData.Entities.RectangleCreatorNS;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RTree;

namespace InsertCivilData.Entities.TopoBordersDefinerNS
{
    class TopoBordersThroughIndexes : ITopoBordersAnalyser
    {
        /// <summary>
        /// Builds the rectangles used both as R-tree keys and as search boxes around chain ends.
        /// </summary>
        private readonly IRectangleCreator _rectangleCreator;

        public TopoBordersThroughIndexes(IRectangleCreator rectangleCreator)
        {
            _rectangleCreator = rectangleCreator;
        }

        /// <summary>
        /// Returns one list of lines per connected border chain, or an empty list when the geometry
        /// holds no Mesh.
        /// </summary>
        public IList<List<Line>> GetBorders(TopographySurface topo)
        {
            var mesh = GetMesh(topo);
            if (mesh == null)
                return new List<List<Line>>();
            var allBorders = CollectBorders(mesh);

            // Only edges with no equal partner survive here, so an inner edge shared by two
            // triangles is dropped while outer and hole edges remain.
            var nonrepeatedBorders = DistinctBorders(allBorders);
            var distinctSetOfPoints = GetSetOfpoints(nonrepeatedBorders);

            var pointSets = CollectSets(distinctSetOfPoints);

            // A chain can end up empty when all of its segments are shorter than the tolerance, so
            // such chains are removed.
            var setOfLines = pointSets.Select(ConnectPoints)
                                      .Where(x => x.Any())
                                      .ToList();

            return setOfLines;
        }

        public IList<Line> GetAllLines(TopographySurface topo)
        {
            var mesh = GetMesh(topo);
            if (mesh == null)
                return new List<Line>();
            var allBorders = CollectBorders(mesh);

            // Distinct keeps one copy of each shared edge rather than dropping it, so this returns
            // the whole mesh wireframe and not just its borders.
            var allLines = allBorders.Distinct(new MeshBorderEqualityComparer())
                                     .Select(s => s.GetLine())
                                     .Where(x => x != null)
                                     .ToList();
            return allLines;
        }

        private IList<List<(XYZ point1, XYZ point2)>> CollectSets(IList<(XYZ point1, XYZ point2)> distinctSetOfPoints)
        {
            return OrderPointsSet(distinctSetOfPoints);
        }

        private IList<(XYZ point1, XYZ point2)> GetSetOfpoints(IList<MeshBorder> distinctBorders)
        {
            var distinctSetOfPoints = distinctBorders.Select(s => s.GetPoints())
                                                     .ToList();
            return distinctSetOfPoints;
        }

        private List<Line> ConnectPoints(List<(XYZ point1, XYZ point2)> arg)
        {
            return arg.Select(GetLine)
                      .Where(x => x != null)
                      .ToList();
        }

        private Line GetLine((XYZ point1, XYZ point2) arg)
        {
            // Segments shorter than Data.ShortCurveTolerance give null, so Line.CreateBound is
            // only called with a length at or above that tolerance.
            if (arg.point1.DistanceTo(arg.point2) >= Data.ShortCurveTolerance)
                return Line.CreateBound(arg.point1, arg.point2);
            return null;
        }

        private IList<MeshBorder> DistinctBorders(IList<MeshBorder> allBorders)
        {
            // Grouping uses MeshBorder.Equals and GetHashCode, so a group of two means the same
            // index pair was seen in two triangles.
            var nonrepeatedBorders = allBorders.GroupBy(x => x)
                                               .Where(x => x.Count() == 1)
                                               .SelectMany(s => s.ToList())
                                               .ToList();

            return nonrepeatedBorders;
        }

        private IList<MeshBorder> CollectBorders(Mesh mesh)
        {
            // Walks the triangles in index order and expands each one into three edges, so the
            // list holds three times NumTriangles entries.
            var allBorders = Enumerable.Range(0, mesh.NumTriangles)
                                     .Select(mesh.get_Triangle)
                                     .SelectMany(CollectMeshBorders)
                                     .ToList();
            return allBorders;
        }

        private IEnumerable<MeshBorder> CollectMeshBorders(MeshTriangle meshTriangle)
        {
            return Enumerable.Range(0, 3)
                             .Select(s => new MeshBorder(meshTriangle, s));
        }

        private Mesh GetMesh(TopographySurface topo)
        {
            // Takes the first Mesh in the default geometry and yields null when none is present.
            return topo.get_Geometry(new Options())
                       .FirstOrDefault(x => x is Mesh) as Mesh;
        }
        /// <summary>
        /// Expects at least one segment. It starts a chain from an arbitrary segment and repeatedly
        /// tries to extend its tail, then its head. When neither end can be extended, the chain is
        /// closed and the next unused segment starts a new one.
        /// </summary>
        private IList<List<(XYZ point1, XYZ point2)>> OrderPointsSet(
            IList<(XYZ point1, XYZ point2)> iniCurves)
        {
            var allCurves = new HashSet<(XYZ point1, XYZ point2)>(iniCurves);
            var setsOfCurves = new List<IList<(XYZ point1, XYZ point2)>>();
            var curveGroup = new List<(XYZ point1, XYZ point2)>();
            // Candidates come from the R-tree and are then filtered against allCurves, so segments
            // already placed in a chain are never picked again.
            var rtree = CreateRtreeFromCurves(iniCurves.ToList());
            var p = allCurves.First();
            curveGroup.Add(p);
            allCurves.Remove(curveGroup.First());
            while (allCurves.Count > 0)
            {
                var lastEl = curveGroup.Last();
                var point = lastEl.point2;
                // The search box around the chain end is sized 0.01, while a real match needs
                // endpoints closer than 0.003.
                var r = _rectangleCreator.GetRectangleFromPoints(point, 0.01);
                var intersects = rtree.Intersects(r).Where(allCurves.Contains).ToList();

                var pe = intersects.FirstOrDefault(x =>
                    x.point1.DistanceTo(point) < 0.003);

                // A default tuple has a null point1, so a non-null point1 means FirstOrDefault
                // found a match.
                if (pe.point1 != null)
                {
                    curveGroup.Add(pe);
                    allCurves.Remove(pe);
                    continue;
                }
                pe = intersects.FirstOrDefault(x =>
                    x.point2.DistanceTo(point) < 0.003);

                if (pe.point1 != null)
                {
                    // The segment touches the tail with its point2, so it is reversed to keep
                    // every chain running point1 to point2.
                    curveGroup.Add((pe.point2, pe.point1)); 
                    allCurves.Remove(pe);
                    continue;
                }

                // At the head, the link must end at the chain's first point1, so a point2 match is
                // inserted as is and a point1 match is reversed.
                point = curveGroup.First().point1;
                r = _rectangleCreator.GetRectangleFromPoints(point, 0.01);
                intersects = rtree.Intersects(r).Where(allCurves.Contains).ToList();

                pe = intersects.FirstOrDefault(x =>
                    x.point2.DistanceTo(point) < 0.003);
                if (pe.point1 != null)
                {
                    curveGroup.Insert(0, pe);
                    allCurves.Remove(pe);
                    continue;
                }

                pe = intersects.FirstOrDefault(x =>
                    x.point1.DistanceTo(point) < 0.003);
                if (pe.point1 != null)
                {
                    curveGroup.Insert(0,(pe.point2, pe.point1));
                    allCurves.Remove(pe);
                    continue;
                }
                // No segment touches either end, so this chain is complete.
                setsOfCurves.Add(curveGroup);
                
                curveGroup = new List<(XYZ point1, XYZ point2)>();

                var firstCurve = allCurves.First();
                curveGroup.Add(firstCurve);
                allCurves.Remove(firstCurve);
            }
            // The last chain is still open when the loop ends and has to be added here.
            setsOfCurves.Add(curveGroup);
            var orderedSets = setsOfCurves.Select(s => s.ToList()).ToList();
            return orderedSets;
        }
        RTree<(XYZ point1, XYZ point2)> CreateRtreeFromCurves(IList<(XYZ, XYZ)> curveList,
            double tolerance = 0.1)
        {
            RTree<(XYZ point1, XYZ point2)> rtree = new RTree<(XYZ point1, XYZ point2)>();
            foreach (var c in curveList)
            {
                var r = _rectangleCreator.GetRectangleFromPoints(new List<XYZ>()
                    { c.Item1, c.Item2 }, 0.01);
                rtree.Add(r, c);
            }
            return rtree;
        }
        
        private class MeshBorder
        {
            private readonly IList<XYZ> _points;
            private readonly IList<uint> _indexes;

            public MeshBorder(MeshTriangle meshTriangle, int index)
            {
                // Wraps index 2 back to 0, so the three edges of a triangle are vertex pairs
                // (0,1), (1,2) and (2,0).
                var nextIndex = index == 2 ? 0 : index + 1;
                _points = GetPoints(meshTriangle, index, nextIndex);
                _indexes = GetIndexes(meshTriangle, index, nextIndex);
            }

            private IList<XYZ> GetPoints(MeshTriangle meshTriangle, int index, int nextIndex)
            {
                return new List<XYZ> { meshTriangle.get_Vertex(index), meshTriangle.get_Vertex(nextIndex) };
            }

            private IList<uint> GetIndexes(MeshTriangle meshTriangle, int index, int nextIndex)
            {
                return new List<uint> { meshTriangle.get_Index(index), meshTriangle.get_Index(nextIndex) };
            }

            public override bool Equals(object obj)
            {
                if (!(obj is MeshBorder meshTriangleBorder))
                    return false;
                // Compares the index pairs without regard to order, so edge (5,9) equals edge
                // (9,5) from a neighbouring triangle.
                return _indexes.All(x => meshTriangleBorder._indexes.Any(y => y.Equals(x)));
            }

            public override int GetHashCode()
            {
                // The product of the two indexes ignores their order as Equals does, for example
                // 5*9 and 9*5 both give 45.
                return (int)_indexes.Aggregate((x, y) =>
                    x * y);
            }

            public (XYZ point1, XYZ point2) GetPoints()
            {
                return (_points[0], _points[1]);
            }

            public Line GetLine()
            {
                if (_points.Count != 2)
                    return null;
                if (_points[0].DistanceTo(_points[1]) < Data.ShortCurveTolerance)
                    return null;
                return Line.CreateBound(_points[0], _points[1]);
            }
        }

        private class MeshBorderEqualityComparer : IEqualityComparer<MeshBorder>
        {
            public bool Equals(MeshBorder x, MeshBorder y)
            {
                // A null on either side counts as unequal, even when both are null.
                if (x == null || y == null)
                    return false;
                return x.Equals(y);
            }

            public int GetHashCode(MeshBorder obj)
            {
                return obj.GetHashCode();
            }
        }
    }
}
