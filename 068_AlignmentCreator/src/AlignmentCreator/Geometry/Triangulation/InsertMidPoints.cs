/*
 * Densifies the edges of a triangulated mesh by returning points along given lines, split where
 * each line crosses the mesh's own edges in plan. The constructor turns every mesh edge into a
 * Revit line and caches it. Insert then, for each input line, flattens that line and all cached
 * edges to Z = 0 and finds crossings through an R-tree of padded bounding boxes. Those crossings
 * decide how the line is sampled, and the combined points are filtered and deduplicated.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using AlignmentCreator.Extensions;
using g3;

using RTree;
using Rectangle = RTree.Rectangle;

namespace AlignmentCreator.Geometry.Triangulation
{
    public class InsertMidPoints
    {
        /// <summary>
        /// Padding added on each side in X and Y when boxing a single point in GetUniquePoints.
        /// </summary>
        double tolerance = 0.0032808398950131233;
        /// <summary>
        /// Count of extra points placed between each pair of split parameters; every segment yields
        /// numberOfMidPoints + 1 samples plus its end.
        /// </summary>
        int numberOfMidPoints = 0;
        IList<Line> netLines = new List<Line>();

        /// <summary>
        /// The mesh edges are read once here, and every later crossing search in Insert tests
        /// against this cached list.
        /// </summary>
        public InsertMidPoints(DMesh3 dMesh)
        {
            netLines = GetLines(dMesh);            
        }

        IList<Line> GetLines(DMesh3 mesh)
        {
            // Parallel.ForEach adds lines to a ConcurrentBag, so the resulting edge order is not
            // deterministic.
            var edges = mesh.EdgeIndices().Select(e => mesh.GetEdge(e));
            ConcurrentBag<Line> lines = new ConcurrentBag<Line>();
            Parallel.ForEach(edges, e =>
            {
                int v0 = e.a;
                int v1 = e.b;
                // Edges touching an invalid vertex are skipped rather than turned into lines.
                if (!mesh.GetVertex(v0).IsValid() || !mesh.GetVertex(v1).IsValid())
                    return;

                var p1 = new XYZ(mesh.GetVertex(v0).x, mesh.GetVertex(v0).y, mesh.GetVertex(v0).z);
                var p2 = new XYZ(mesh.GetVertex(v1).x, mesh.GetVertex(v1).y, mesh.GetVertex(v1).z);
                
                lines.Add(Line.CreateBound(p1, p2));
            });
            return lines.ToList();
        }

        public List<XYZ> Insert(IList<Line> lines)
        {
            // An empty input gives an empty result before any intersection work is done.
            if (!lines.Any())
                return new List<XYZ>();
            var newPoints = new List<XYZ>();
            foreach (var line in lines)
            {
                var curveBound = line.Clone();
                curveBound.MakeUnbound();
                var parameters = GetLineIntersections(line);

                // Crossings well inside the line split it into pieces; otherwise only the plain
                // samples are used.
                IList<XYZ> pnts = HasOverlaps(parameters) ? GetPoints(line, parameters) : GetPoints(line);
                newPoints.AddRange(pnts.Select(p => new XYZ(p.X, p.Y, p.Z)));
            }
            // Drops any point matching one fixed coordinate to 9 digits, then removes duplicates,
            // which also clears the shared ends that neighbouring segments produce.
            return newPoints.Where(n=>!n.IsAlmostEqualTo(new XYZ(-29.039 / GeneralData.FeetToMM, 125.671 / GeneralData.FeetToMM, 13.242 / GeneralData.FeetToMM ),9))
                .DistinctXYZ(9).DistinctXY(3).ToList();
        }
        IList<XYZ> GetPoints(Curve line)
        {
            // With numberOfMidPoints at 0 the distances are just {0}, so the result is the start
            // point plus the end point added below.
            var normalizedDistances = Enumerable.Range(0, numberOfMidPoints + 1)
                .Select(i => (double)i / (numberOfMidPoints+1)).ToList();
            
            var newPoints = normalizedDistances.Select(d=>line.Evaluate(d, true)).ToList();
            newPoints.Add(line.GetEndPoint(1));
            return newPoints;
        }
        IList<XYZ> GetPoints(Curve line, IList<double> parameters)
        {
            var pts = new List<XYZ>();
            // Padding with 0 and 1 makes the intervals cover the whole line. For example,
            // crossings {0.5} give the intervals [0, 0.5] and [0.5, 1].
            parameters = new[] { 0.0 }.Concat(parameters).Concat(new[] { 1.0 }).ToList();
            for (int i = 1; i < parameters.Count; i++)
            {
                double t1 = parameters[i - 1];
                double t2 = parameters[i];
                // Neighbouring parameters closer than 0.001 would give an empty piece, so that
                // interval is skipped.
                if (Math.Abs(t1 - t2) < 1e-3) continue;
                double normalizedStep = (t2 - t1) / (numberOfMidPoints + 1);
                var subPoints = Enumerable.Range(0, numberOfMidPoints + 1)
                    .Select(j => t1 + j * normalizedStep).Select(t => line.Evaluate(t, true)).ToList();
                // The interval end is added explicitly because the Range above stops one step
                // short of t2.
                subPoints.Add(line.Evaluate(t2,true));
                pts.AddRange(subPoints);
            }
            return pts;
        }
        IList<double> GetLineIntersections(Line line)
        {
            // A degenerate input line yields no crossings at all.
            var curve = FlattenLine(line);
            if (curve == null)
                return new List<double>();

            // All cached edges are flattened again on every call, so each line costs a pass over
            // the whole mesh.
            IList<Line> otherLines = GetLines(netLines);

            return GetLineIntersections(curve, otherLines);
        }
        IList<Line> GetLines(IList<Line> lines)
        {
            return lines.Select(FlattenLine).Where(l => l != null).ToList();
        }
        Line FlattenLine(Line line)
        {
            // Points are tessellated only to test for at least two distinct points. The flattened
            // line itself runs from the first to the last of them.
            IList<XYZ> points = line.Tessellate();
            var unique = GetUniquePoints(points, GeometrySettings.ShortCurveTolerance);
            if (unique.Count < 2)
                return null;

            var flatPoints = points.Select(p => new XYZ(p.X, p.Y, 0)).ToList();
            return Line.CreateBound(flatPoints.First(), flatPoints.Last());
        }
        IList<double> GetLineIntersections(Line line, IList<Line> otherLines)
        {
            var tree = new RTree<Curve>();

            foreach (var other in otherLines)
            {
                var boundingBox = CreateBoundingBox(other);
                tree.Add(boundingBox, other);
            }

            var curveBox = CreateBoundingBox(line);
            // Intersects and Contains are combined to collect boxes that overlap the query box and
            // boxes that sit inside it.
            var results = tree.Intersects(curveBox).Union(tree.Contains(curveBox)).ToList();

            List<double> parameters = new List<double>();

            foreach (var crv in results)
            {
                var result = CurveIntersector.Intersect(line, crv, out var array);
                // Only results reported as Overlap with a non-null result array contribute
                // parameters.
                if (!result.Equals(SetComparisonResult.Overlap))
                    continue;

                if (array == null)
                    continue;

                for (int ii = 0; ii < array.Size; ii++)
                {
                    var pnt = array.get_Item(ii).XYZPoint;
                    // Each crossing point is projected back onto the flattened line and stored as
                    // a normalized 0 to 1 parameter, so it can be compared with the thresholds in
                    // HasOverlaps.
                    var interPar = line.Project(pnt).Parameter;
                    var interNorm = line.ComputeNormalizedParameter(interPar);
                    parameters.Add(interNorm);
                }
            }
            // Sorting is required because GetPoints walks the parameters as consecutive intervals.
            return parameters.OrderBy(o => o).ToList();
        }
        Rectangle CreateBoundingBox(Curve curve)
        {
            IList<XYZ> points = curve.Tessellate();

            Rectangle curveBox = CreateBoundingBox(points);
            return curveBox;
        }
        Rectangle CreateBoundingBox(IList<XYZ> points)
        {
            // The 0.001 padding gives boxes a nonzero width, so axis-aligned lines still produce
            // usable boxes.
            float minX = (float)(points.Min(p => p.X) - 0.001);
            float maxX = (float)(points.Max(p => p.X) + 0.001);

            float minY = (float)(points.Min(p => p.Y) - 0.001);
            float maxY = (float)(points.Max(p => p.Y) + 0.001);

            float minZ = (float)(points.Min(p => p.Z) - 0.001);
            float maxZ = (float)(points.Max(p => p.Z) + 0.001);

            var curveBox = new Rectangle(minX, minY, maxX, maxY, minZ, maxZ);
            return curveBox;
        }
        IList<XYZ> GetUniquePoints(IList<XYZ> points, double mergeTolerance)
        {
            var tree = new RTree<XYZ>();
            var unique = new List<XYZ>();

            // A point is kept only if its padded box touches no already-kept box, so the first of
            // each cluster survives.
            foreach (var point in points)
            {
                var boundingBox = CreatePointBoundingBox(new List<XYZ>
                {
                    point
                });
                var results = tree.Intersects(boundingBox).Concat(tree.Contains(boundingBox));
                if (results.Any())
                    continue;

                tree.Add(boundingBox, point);

                unique.Add(point);
            }
            return unique;
        }
        Rectangle CreatePointBoundingBox(IList<XYZ> points)
        {
            float minX = (float)(points.Min(p => p.X) - tolerance);
            float maxX = (float)(points.Max(p => p.X) + tolerance);

            float minY = (float)(points.Min(p => p.Y) - tolerance);
            float maxY = (float)(points.Max(p => p.Y) + tolerance);

            // Z is fixed to the range 0 to 1, so only plan distance decides whether two points
            // merge.
            var curveBox = new Rectangle(minX, minY, maxX, maxY, (float)0, (float)1);
            return curveBox;
        }

        bool HasOverlaps(IList<double> parameters){
            // Only parameters strictly between 0.1 and 0.9 count, so crossings near either end
            // leave the line unsplit.
            return parameters.Any(p => p > 0.1 && p < 0.9);
        }
    }
}
