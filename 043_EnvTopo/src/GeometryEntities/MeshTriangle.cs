/*
 * Models one triangle of a surface mesh built from MeshPoint vertices, with what triangulation and
 * contouring need: circumcircle tests, point-in-triangle tests, neighbour lookup and edge flips.
 * The constructor checks for exactly three points and a valid circumcircle, then gets or creates
 * the three MeshBorder edges and registers itself on each of them. After that it derives the id,
 * centroid, flat edges, bounding rectangle, contour lines and area. Neighbours are found only
 * through the shared borders. Flip adds two new triangles that are already registered on their
 * borders, and ReleaseBorders detaches an old triangle from its borders.
 */
using Autodesk.Revit.DB;
using EnvTopo.Entities.EarClipperNS;
using EnvTopo.Entities.RectangleCreatorNS;
using EnvTopo.Entities.RTreeXYZComparerNS;
using EnvTopo.GeometryEntities.ResultingSurfaceIoC.Utils;
using EnvTopo.IoC;
using RTree;
using Rectangle = RTree.Rectangle;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EnvTopo.GeometryEntities
{
    public class MeshTriangle
    {
        /// <summary>
        /// Border objects are shared with adjacent triangles, and each border keeps the triangles
        /// attached to it; neighbour and common-edge queries read this.
        /// </summary>
        private IList<MeshBorder> _borders;
        private IList<MeshPoint> _points;
        /// <summary>
        /// Flat edges in vertex order: 0 to 1, 1 to 2, then 2 back to 0. They are used only by the
        /// inside-triangle test.
        /// </summary>
        private readonly IList<EnvLine> _geomBorders; 
        private double _baseTolerance = UT.Tol_6;
        private readonly List<EnvLine> _isogypsLines;

        // Оффсет для изогипс по вертикали, чтобы не совпадали уровни
        const double IsogypsOffset = 0.03280839895013123;

        public MyCircle Circle { get; }
        /// <summary>
        /// True only when the constructor runs to the end; after an early return the lists stay
        /// null, so the list accessors below can be used only when this is true.
        /// </summary>
        public bool IsValid { get; }

        /// <summary>
        /// Returns a fresh copy, so callers cannot change the triangle's own border or point list.
        /// </summary>
        public IList<MeshBorder> Borders => _borders.ToList();
        public IList<MeshPoint> Points => _points.ToList();
        public uint Id { get; }
        public Rectangle Rectangle { get; }
        public EnvPoint Center { get; }
        public IList<MeshPoint> MeshPoints => _points.ToList();
        /// <summary>
        /// Builds a new face from the 3D points on every read.
        /// </summary>
        public TessellatedFace TessellatedFace => CreateTessellatedFace();
        public double Area { get; }

        public IList<Curve> Isogyps
        {
            get
            {
                return _isogypsLines.Select(s => s.Line).Cast<Curve>().ToList();
            }
        }

        /// <summary>
        /// The checks run before any border is touched, so a rejected point set leaves the shared
        /// borders and the counters unchanged.
        /// </summary>
        public MeshTriangle(IList<MeshPoint> meshPoints, EnvMesh envMesh)
        {
            if (meshPoints.Count != 3)
            {
                return;
            }
            MeshPoint p1 = meshPoints[0];
            MeshPoint p2 = meshPoints[1];
            MeshPoint p3 = meshPoints[2];
            // The circumcircle uses the flat points; IsInsideCircle tests against it later.
            Circle = new MyCircle(p1.FlatPoint, p2.FlatPoint, p3.FlatPoint);
            if (!Circle.IsValid())
            {
                return;
            }
            // Each edge is reused if the first point already links to the second one, so two
            // adjacent triangles hold the same border object.
            MeshBorder border1 = GetOrCreateBorder(p1, p2, envMesh);
            MeshBorder border2 = GetOrCreateBorder(p1, p3, envMesh);
            MeshBorder border3 = GetOrCreateBorder(p2, p3, envMesh);
            _borders = new List<MeshBorder>
            {
                border1,
                border2,
                border3
            };
            _points = meshPoints;
            SetTriangleToBorders();
            // Without a mesh, the id and new border ids are 0.
            Id = envMesh?.Counter.GeNextTriangleId() ?? 0;
            Center = CalculateCenter();
            _geomBorders = CollectGeomBorders();
            Rectangle = GetRectangle();
            _isogypsLines = CalculateIsogyps(envMesh?.IsogypsumStep);
            IsValid = true;
            Area = CalculateArea();
        }

        private TessellatedFace CreateTessellatedFace()
        {
            // Uses the 3D points, unlike the flat points used by the other geometry.
            return new TessellatedFace(_points.Select(s => s.Point.ToXYZ()).ToList(),
                ElementId.InvalidElementId);
        }

        private double CalculateArea()
        {
            double a = _points[0].FlatPoint.DistanceTo(_points[1].FlatPoint);
            double b = _points[1].FlatPoint.DistanceTo(_points[2].FlatPoint);
            double c = _points[2].FlatPoint.DistanceTo(_points[0].FlatPoint);
            // Heron's formula on the flat side lengths: sides 3, 4 and 5 give p = 6 and
            // sqrt(6*3*2*1) = 6.
            double p = (a + b + c) / 2;
            return Math.Sqrt(p * (p - a) * (p - b) * (p - c));
        }

        /// <summary>
        /// Lines are emitted only at multiples of step from the floored min coefficient up to and
        /// including the floored max coefficient. With step 1.0 and elevations 2.4, 3.1 and 5.7,
        /// lines are tried at 2.0, 3.0, 4.0 and 5.0. Negative elevations are floored as well. A
        /// null step yields no contour lines.
        /// </summary>
        private List<EnvLine> CalculateIsogyps(double? step)
        {
            if (step is null)
            {
                return new List<EnvLine>();
            }
            int minCoef = (int)Math.Floor(_points.Min(s => s.Elevation) / step.Value);
            int maxCoef = (int)Math.Floor(_points.Max(s => s.Elevation) / step.Value);
            List<EnvLine> lines = new List<EnvLine>();
            for (int i = minCoef; i <= maxCoef; i++)
            {
                // A level that touches the triangle only at one vertex returns null and is
                // skipped.
                EnvLine line = GetLineAtElevation(i * step.Value);
                if (line != null)
                {
                    lines.Add(line);
                }
            }
            return lines;
        }

        private EnvLine GetLineAtElevation(double elevation)
        {
            // Each border gives its crossing point at this elevation or null, so a level through a
            // vertex gets that vertex from both of its borders.
            List<EnvPoint> points = _borders.Select(s => s.GetPointAtElevation(elevation))
                .Where(x => x != null).ToList();
            // Merges duplicate crossings, such as a shared vertex, so a level that cuts the
            // triangle leaves exactly two points.
            points = IoCContainer.MainResolve<IRTreeXYZComparer>()
                .InitialiseAndDistinct(points, UT.Tol_0, false);
            if (points.Count != 2)
            {
                return null;
            }
            // Both ends are raised by IsogypsOffset.
            return new EnvLine(points[0] + EnvPoint.BasisZ * IsogypsOffset,
                points[1] + EnvPoint.BasisZ * IsogypsOffset);
        }

        private EnvPoint CalculateCenter()
        {
            // Centroid of the flat points: (0,0), (3,0) and (0,3) give (1,1).
            return _points.Select(s => s.FlatPoint).Aggregate((x, y) => x + y) / _points.Count;
        }

        private IList<EnvLine> CollectGeomBorders()
        {
            var borders = new List<EnvLine>();
            for (int i = 0; i < _points.Count; i++)
            {
                // Wraps the last vertex back to index 0 to close the triangle.
                int j = i == _points.Count - 1 ? 0 : i + 1;
                var point1 = _points[i].FlatPoint;
                var point2 = _points[j].FlatPoint;
                borders.Add(new EnvLine(point1, point2));
            }
            return borders;
        }

        /// <summary>
        /// Makes this triangle visible to neighbours through each border's Triangles list.
        /// </summary>
        private void SetTriangleToBorders()
        {
            foreach (MeshBorder border in _borders)
            {
                border.AddTriangle(this);
            }
        }
        
        private MeshBorder GetOrCreateBorder(MeshPoint firstPoint, MeshPoint secondPoint,
            EnvMesh envMesh)
        {
            MeshBorder existentBorder = GetExistingMeshBorder(firstPoint, secondPoint);
            return existentBorder ?? CreateNewMeshBorder(firstPoint, secondPoint, envMesh);
        }

        private MeshBorder CreateNewMeshBorder(MeshPoint firstPoint,
            MeshPoint secondPoint, EnvMesh envMesh)
        {
            return new MeshBorder(firstPoint, secondPoint,
                envMesh?.Counter.GetNextBorderId() ?? 0);
        }

        private MeshBorder GetExistingMeshBorder(MeshPoint firstPoint, MeshPoint secondPoint)
        {
            return firstPoint.GetBorderTo(secondPoint);
        }

        private Rectangle GetRectangle()
        {
            var points = _points.Select(s => s.FlatPoint).ToList();
            // Flat bounding rectangle with Tol_2 padding, used for RTree lookups.
            return IoCContainer.MainResolve<IRectangleCreator>().GetRectangle(points, UT.Tol_2, false);
        }

        public static MeshTriangle GetInvalid()
        {
            // An empty point list returns at the first check, so IsValid stays false and the
            // borders and points stay null.
            return new MeshTriangle(new List<MeshPoint>(), null);
        }

        /// <summary>
        /// Call this before dropping a triangle, for example after Flip; otherwise its borders keep
        /// reporting it as a neighbour.
        /// </summary>
        public void ReleaseBorders()
        {
            foreach (MeshBorder border in _borders)
            {
                border.RemoveTriangle(this);
            }
        }

        public MeshPoint GetOppositePoint(MeshBorder border)
        {
            // Gives the vertex not on the given edge, or null if all three are on it.
            return _points.FirstOrDefault(x => !border.Contains(x));
        }

        public bool IsPointInsideOrInBorder(MeshPoint meshPoint)
        {
            // The edge check comes first because IsPointInside rejects points lying on an edge.
            return IsLieOnBorder(meshPoint) || IsPointInside(meshPoint);
        }

        private bool IsLieOnBorder(MeshPoint meshPoint)
        {
            return _borders.Any(x => x.IsLieOnBorder(meshPoint));
        }

        public bool IsPointInside(MeshPoint point)
        {
            // The point must be strictly inside the circumcircle and inside the triangle.
            return IsInsideCircle(point) && IsInsideTriangle(point);
        }

        public bool IsInsideCircle(MeshPoint point)
        {
            return Circle.Center.DistanceTo(point.FlatPoint) < Circle.Radius;
        }

        private bool IsInsideTriangle(MeshPoint point)
        {
            // For each edge, the Z of the cross product has one sign for every point on the same
            // side of that edge.
            IEnumerable<double> crosses = _geomBorders.Select(s =>
            {
                EnvPoint borderVector = s.Direction;
                EnvPoint pointVector = s.GetEndPoint(0) - point.FlatPoint;
                return borderVector.CrossProduct(pointVector).Z;
            });
            // Values within Tol_8 become 0. A point on an edge gives the signs {1, 0}, which are
            // two distinct values, so it counts as outside; only one shared nonzero sign counts as
            // inside.
            var isInside = crosses.Select(s => Math.Abs(s) > UT.Tol_8 ? s : 0).
                Select(Math.Sign).Distinct().
                Count() == 1;
            return isInside;
        }

        public IList<MeshTriangle> GetConnectedTriangles()
        {
            // The hash set removes a triangle that shares two borders, and this triangle itself is
            // left out.
            return _borders.SelectMany(s => s.Triangles)
                .Where(x => x != this)
                .ToHashSet()
                .ToList();
        }

        public MeshBorder GetCommonBorder(MeshTriangle secondMeshTriangle)
        {
            // Null when the triangles share no border; AreConvex and Flip call GetOppositePoint
            // with that result.
            return _borders.FirstOrDefault(x => secondMeshTriangle._borders.Contains(x));
        }

        public bool AreConvex(MeshTriangle triangleForFlip)
        {
            MeshBorder border = GetCommonBorder(triangleForFlip);
            MeshPoint p1 = GetOppositePoint(border);
            MeshPoint p3 = triangleForFlip.GetOppositePoint(border);
            // The order p1, start, p3, end walks the quadrilateral around its boundary, so
            // consecutive points are its corners.
            List<EnvPoint> points = new List<MeshPoint> { p1, border.StartPoint, p3, border.EndPoint }.
                Select(s => s.FlatPoint).ToList();
            return ArePointsConvex(points);
        }

        /// <summary>
        /// Normalised edge vectors are crossed pairwise; the quadrilateral counts as convex only
        /// when every turn has the same sign.
        /// </summary>
        private bool ArePointsConvex(List<EnvPoint> points)
        {
            List<EnvPoint> vectors = new List<EnvPoint>();
            for (int i = 0; i < points.Count; i++)
            {
                EnvPoint point = points[i];
                int nextIndex = i == points.Count - 1 ? 0 : i + 1;
                EnvPoint nextPoint = points[nextIndex];
                vectors.Add((nextPoint - point).Normalize());
            }
            List<int> signs = new List<int>();
            for (int i = 0; i < vectors.Count; i++)
            {
                EnvPoint vector = vectors[i];
                int nextIndex = i == points.Count - 1 ? 0 : i + 1;
                EnvPoint nextVector = vectors[nextIndex];
                double cross = nextVector.CrossProduct(vector).Z;
                // A turn counts as 0 only when consecutive directions are almost equal, so a
                // straight corner's sign 0 differs from the others' signs and the result is false.
                if (nextVector.IsAlmostEqualTo(vector, _baseTolerance) &&
                Math.Abs(cross) < _baseTolerance)
                {
                    cross = 0;
                }
                signs.Add(Math.Sign(cross));
            }
            return signs.Distinct().Count() == 1;
        }

        /// <summary>
        /// Replaces the shared edge with the diagonal p1–p3. The new triangles register on their
        /// borders at once, the two old triangles stay attached until ReleaseBorders, and invalid
        /// new triangles are dropped, so fewer than two may come back.
        /// </summary>
        public IList<MeshTriangle> Flip(MeshTriangle triangleForFlip, EnvMesh envMesh)
        {
            MeshBorder border = GetCommonBorder(triangleForFlip);
            MeshPoint p1 = GetOppositePoint(border);
            MeshPoint p3 = triangleForFlip.GetOppositePoint(border);
            List<MeshTriangle> newTriangles = new List<MeshTriangle>
            {
                new MeshTriangle(new List<MeshPoint>{p1, p3, border.StartPoint}, envMesh),
                new MeshTriangle(new List<MeshPoint>{p1, p3, border.EndPoint}, envMesh)
            };
            return newTriangles.Where(x => x.IsValid).ToList();
        }
    }
}
