/*
 * Builds points along input lines at the places where those lines cross the edges of a topography
 * surface's mesh or of a host object's top faces, comparing the curves after passing them through
 * FlatLine. Insert reads the element's edges once into _edges; for each line,
 * GetIntersectionPoints flattens the line and every edge, uses an R-tree to narrow the edges to
 * those whose padded boxes meet the line's box, and returns sorted normalized crossing parameters.
 * If any crossing lies inside the line, the line is cut into spans at those parameters; otherwise
 * only its ends are used. The resulting points are snapped onto the line's unbound copy and
 * reduced across all lines.
 */
namespace ModifyTopography.Geometry.Triangulation
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using Common.Settings;
    using Extensions;
    using global::RTree;
    using g3;
    using Rectangle = global::RTree.Rectangle;

    public class InsertMidPoints
    {
        /// <summary>
        /// Serves two roles: the gap below which two normalized parameters count as one crossing,
        /// and the padding added on every side of each 3D R-tree box.
        /// </summary>
        private const double Tolerance = 0.01;
        /// <summary>
        /// Half a millimetre in Revit's internal feet; it is the half-width of the plan boxes in
        /// Distinct, so points closer than twice this in both X and Y count as one.
        /// </summary>
        private double _tolerance = 0.5 / 304.8;
        /// <summary>
        /// With 0, each line or span yields only its two ends: the step is 1, Range gives a single
        /// index, and the end is appended.
        /// </summary>
        private int _density = 0;
        /// <summary>
        /// Filled by Insert; GetIntersectionPoints rebuilds edges from the element whenever this is
        /// empty.
        /// </summary>
        private IList<Curve> _edges = new List<Curve>();
        /// <summary>
        /// When set for a topography surface, its edges are used instead of the surface's own mesh.
        /// </summary>
        private DMesh3 _dMesh = null;
        private Element _sourceElement = null;

        public InsertMidPoints(Element sourceElement, DMesh3 dMesh)
        {
            _sourceElement = sourceElement;
            _dMesh = dMesh;
        }

        public InsertMidPoints(Element sourceElement)
        {
            _sourceElement = sourceElement;
        }
        
        public List<XYZ> Insert(List<Line> curves)
        {
            // Reading the edges once here avoids rebuilding them for each line; if the element
            // yields none, GetIntersectionPoints tries again for every line.
            _edges = GetTopoLines().ToList();
            var points = new List<XYZ>();

            foreach (var curve in curves)
            {
                var doubles = GetIntersectionPoints(curve);

                // Crossings only at the very ends (below Tolerance or from 0.99 up) do not count,
                // so such a line is treated as uncrossed.
                var midPoints = CheckIsAnyMidPoints(doubles) ? CreateMidPointsForInter(curve, doubles) : CreateMidPoints(curve);
                var unboundLine = curve.Clone();
                unboundLine.MakeUnbound();
                // Projecting onto the unbound copy places each point on the input line's infinite
                // extension; points whose projection returns null are dropped.
                midPoints = midPoints.Where(x => unboundLine.Project(x) != null).Select(x => unboundLine.Project(x).XYZPoint).ToList();

                points.AddRange(midPoints);
            }

            points = points.DistinctXYZ(9).DistinctXY(3);

            return points;
        }

        private IList<XYZ> CreateMidPoints(Curve mainCurve)
        {
            // With _density at 0 this is 1, so the result is the point at parameter 0 followed by
            // the end point.
            var step = 1 / (_density + 1);
            var result = Enumerable
                .Range(0, _density + 1)
                .Select(s => step * s)
                .Select(s => mainCurve.Evaluate(s, true))
                .ToList();
            result.Add(mainCurve.GetEndPoint(1));

            return result;
        }

        private IList<XYZ> CreateMidPointsForInter(Curve curve, IList<double> doubles)
        {
            var result = new List<XYZ>();
            // The parameters are sorted, so with the line's ends added each consecutive pair bounds
            // one span of the input line, from its start to the first crossing, between two
            // crossings, and from the last crossing to its end. Pairs closer than Tolerance (0.01
            // of the normalized length) are skipped as the same crossing.
            doubles = new[] { 0.0 }.Concat(doubles).Concat(new[] { 1.0 }).ToList();
            // Example: crossings 0.4 and 0.405 give 0, 0.4, 0.405, 1; span 0.4 to 0.405 is
            // skipped, the others yield points at 0, 0.4, 0.405 and 1.
            for (var i = 1; i < doubles.Count; i++)
            {
                var start = doubles[i - 1];
                var end = doubles[i];
                if (Math.Abs(start - end) < Tolerance)
                {
                    continue;
                }

                var step = (end - start) / (_density + 1);
                var points = Enumerable
                    .Range(0, _density + 1)
                    .Select(s => start + step * s)
                    .Select(s => curve.Evaluate(s, true))
                    .ToList();
                // A boundary shared by two neighbouring spans is emitted by both.
                points.Add(curve.Evaluate(end, true));

                result.AddRange(points);
            }

            return result;
        }
        
        private IList<double> GetIntersectionPoints(Curve curve)
        {
            var flatline = FlatLine(curve);
            // A curve whose tessellated points all fall within one plan box, such as a vertical
            // line, gets no crossings, so Insert uses CreateMidPoints for it.
            if (flatline == null) return new List<double>();
            var topoLines = !_edges.Any() ? GetTopoLines() : _edges;
            var flatCurves = FlatLines(topoLines);

            return GetIntersectionParameters(flatline, flatCurves);
        }

        private IList<Curve> FlatLines(IList<Curve> topoLines) => topoLines.Select(FlatLine).Where(x => x != null).ToList();

        private Curve FlatLine(Curve curve)
        {
            var tessellatedPoints = curve.Tessellate();
            // The distinct points are used only for this count; the spline below is built from
            // every tessellated point.
            var distinctPoints = Distinct(tessellatedPoints, 1 / 304.8);
            if (distinctPoints.Count < 2)
            {
                return null;
            }

            var points = tessellatedPoints.Select(x => x.Flat()).ToList();
            var spline = HermiteSpline.Create(points, false);
            
            return spline;
        }

        private IList<Curve> GetTopoLines()
        {
            if (_sourceElement is TopographySurface topography)
            {
                if (_dMesh != null)
                {
                    var edges = _dMesh.EdgeIndices().Select(x => _dMesh.GetEdge(x)).ToList();
                    var lines = new ConcurrentBag<Curve>();
                    Parallel.ForEach(edges, edge =>
                    {
                        var p1 = _dMesh.GetVertex(edge.a).ToXYZ();
                        var p2 = _dMesh.GetVertex(edge.b).ToXYZ();
                        // Shorter edges are skipped because Line.CreateBound rejects curves below
                        // Revit's short-curve tolerance; the bag does not keep the mesh's edge
                        // order.
                        if (p1.DistanceTo(p2) >= GeometrySettings.ShortCurveTolerance)
                        {
                            var line = Line.CreateBound(p1, p2);
                            lines.Add(line);
                        }
                    });

                    return lines.ToList();
                }
                
                var topoMesh = topography.GetMesh();
                // Each triangle gives its three edges, so an edge shared by two triangles appears
                // twice and can produce repeated crossing parameters, which the Tolerance skip
                // merges.
                return Enumerable.Range(0, topoMesh.NumTriangles)
                    .Select(i => topoMesh.get_Triangle(i))
                    .SelectMany(x => GetLinesFromTriangle(x))
                    .ToList();
            }

            if (_sourceElement is HostObject hostObject)
            {
                var topFaceReferences = HostObjectUtils.GetTopFaces(hostObject);
                var topFaces = topFaceReferences.Select(x => hostObject.GetGeometryObjectFromReference(x) as Face).ToList();

                var lines = topFaces.SelectMany(face => {
                        var curves = face.GetEdgesAsCurveLoops().SelectMany(curveLoop => CurveFunctions.TessellateOnLines(curveLoop).Cast<Curve>());
                        return curves;
                    })
                    .GroupBy(x => new { X = x.Evaluate(0.5, true).X.Round(), Y = x.Evaluate(0.5, true).Y.Round(), Z = x.Evaluate(0.5, true).Z.Round() })
                    .Select(x => x.First())
                    .ToList();

                return lines;
            }

            // Other element types have no edges, so every line falls back to CreateMidPoints.
            return new List<Curve>();
        }

        private IEnumerable<Curve> GetLinesFromTriangle(MeshTriangle triangle)
        {
            var points = Enumerable.Range(0, 3).Select(triangle.get_Vertex).ToList();

            return points
                .Select((s, index) => {
                    try {
                        // The last vertex pairs with the first to close the triangle; an edge
                        // CreateBound rejects becomes null and is filtered out.
                        return Line.CreateBound(s, points[index == points.Count - 1 ? 0 : index + 1]);
                    } catch {
                        return default;
                    }
                })
                .Where(x => x != default)
                .ToList();
        }

        private IList<double> GetIntersectionParameters(Curve mainCurve, IList<Curve> curves)
        {
            var rTree = new RTree<Curve>();
            foreach (var curve in curves)
            {
                var rect = GetRectangleFromLine(curve);
                rTree.Add(rect, curve);
            }

            var rectangle = GetRectangleFromLine(mainCurve);
            // Boxes that cross the line's box and boxes it encloses are both candidates; Union
            // removes curves returned by both queries.
            var curvesFromTree = rTree
                .Intersects(rectangle)
                .Union(rTree.Contains(rectangle))
                .ToList();

            var parameters = new List<double>();
            IntersectionResultArray intersection;
            foreach (var tree in curvesFromTree)
            {
                var result = mainCurve.UniversalIntersect(tree, out intersection);
                // Only Overlap counts as a crossing; any other comparison result for a candidate
                // adds no parameters.
                if (!result.Equals(SetComparisonResult.Overlap)) continue;
                if (intersection == null)
                {
                    continue;
                }

                for (var i = 0; i < intersection.Size; i++)
                {
                    var point = intersection[i].XYZPoint;
                    // The parameter is measured on the flattened line and later reused as a
                    // normalized parameter of the input line.
                    var parameter = mainCurve.Project(point).Parameter;
                    var normalizedParameter = mainCurve.ComputeNormalizedParameter(parameter);
                    parameters.Add(normalizedParameter);
                }
            }

            // Ascending order is required by CreateMidPointsForInter, which treats each
            // consecutive pair as one span.
            var sortedParams = parameters.OrderBy(x => x).ToList();
            return sortedParams;
        }

        private Rectangle GetRectangleFromLine(Curve curve)
        {
            var points = curve.Tessellate();
            return GetRectangleFromPoints(points);
        }
        
        private Rectangle GetRectangleFromPoints(IList<XYZ> points)
        {
            var xMin = points.Min(x => x.X) - Tolerance;
            var xMax = points.Max(x => x.X) + Tolerance;

            var yMin = points.Min(x => x.Y) - Tolerance;
            var yMax = points.Max(x => x.Y) + Tolerance;

            var zMin = points.Min(x => x.Z) - Tolerance;
            var zMax = points.Max(x => x.Z) + Tolerance;

            // Coordinates are cast to float for the R-tree, and each side is widened by Tolerance
            // so touching or axis-aligned curves still give boxes with extent.
            return new Rectangle((float)xMin, (float)yMin, (float)xMax, (float)yMax, (float)zMin, (float)zMax);
        }

        private IList<XYZ> Distinct(IList<XYZ> points, double tolerance)
        {
            var rTree = new RTree<XYZ>();
            var result = new List<XYZ>();
            foreach (var pt in points)
            {
                var rect = GetFlatRectangleFromPoints(new List<XYZ> { pt });

                // The Z range is fixed at 0 to 1 for every box, so only X and Y decide whether a
                // point repeats an earlier one.
                var curvesFromTree = rTree
                    .Intersects(rect)
                    .Concat(rTree.Contains(rect))
                    .Any();

                if (curvesFromTree)
                {
                    continue;
                }

                rTree.Add(rect, pt);

                result.Add(pt);
            }

            return result;
        }
        
        private Rectangle GetFlatRectangleFromPoints(IList<XYZ> points)
        {
            var xMin = points.Min(x => x.X) - _tolerance;
            var xMax = points.Max(x => x.X) + _tolerance;

            var yMin = points.Min(x => x.Y) - _tolerance;
            var yMax = points.Max(x => x.Y) + _tolerance;
            var zMin = 0;
            var zMax = 1;

            return new Rectangle((float)xMin, (float)yMin, (float)xMax, (float)yMax, zMin, zMax);
        }

        /// <summary>
        /// Example: parameters 0.005 and 0.995 give false, while 0.5 gives true.
        /// </summary>
        private bool CheckIsAnyMidPoints(IList<double> doubles) => doubles.Any(x => x > Tolerance && x < 0.99);
    }
}
