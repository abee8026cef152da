// Stand-in for the host (Revit API): a bounded face of a solid, held as its polygon loops (flat faces only).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class Face : GeometryObject
    {
        protected Face(IList<IList<XYZ>> loops)
        {
            Loops = loops.Select(l => (IList<XYZ>)l.ToList()).ToList();
        }

        public double Area => System.Math.Abs(Loops.Sum(SignedArea));

        public XYZ ComputeNormal(UV point) => Normal;

        public EdgeArrayArray EdgeLoops
        {
            get
            {
                var loops = new EdgeArrayArray();
                foreach (var loop in Loops)
                {
                    var edges = new EdgeArray();
                    for (var i = 0; i < loop.Count; i++)
                        edges.Append(new Edge(loop[i], loop[(i + 1) % loop.Count]));
                    loops.Append(edges);
                }
                return loops;
            }
        }

        public IList<CurveLoop> GetEdgesAsCurveLoops() =>
            Loops.Select(l => CurveLoop.Create(Enumerable.Range(0, l.Count).Select(i => (Curve)Line.CreateBound(l[i], l[(i + 1) % l.Count])).ToList())).ToList();

        /// <summary>Meets the curve's straight pieces with the face's plane, and keeps the points inside the outer loop and outside the inner ones.</summary>
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
        {
            results = new IntersectionResultArray();
            var normal = Normal;
            var points = curve.Tessellate();
            for (var i = 0; i + 1 < points.Count; i++)
            {
                var a = points[i];
                var b = points[i + 1];
                var da = (a - Loops[0][0]).DotProduct(normal);
                var db = (b - Loops[0][0]).DotProduct(normal);
                if (da * db > 0 || System.Math.Abs(da - db) < 1e-12)
                    continue;
                var hit = a + (b - a) * (da / (da - db));
                if (Inside(Loops[0], hit, normal) && Loops.Skip(1).All(l => !Inside(l, hit, normal)))
                    results.Append(new IntersectionResult { XYZPoint = hit, Parameter = i + da / (da - db), Distance = 0 });
            }
            return results.Size > 0 ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
        }

        private static bool Inside(IList<XYZ> loop, XYZ point, XYZ normal)
        {
            // Even-odd test in the plane's two largest coordinates.
            int u = 0, v = 1;
            if (System.Math.Abs(normal.X) > System.Math.Abs(normal.Z) && System.Math.Abs(normal.X) >= System.Math.Abs(normal.Y)) { u = 1; v = 2; }
            else if (System.Math.Abs(normal.Y) > System.Math.Abs(normal.Z)) { u = 0; v = 2; }
            var inside = false;
            for (int i = 0, j = loop.Count - 1; i < loop.Count; j = i++)
            {
                double yi = loop[i][v], yj = loop[j][v], xi = loop[i][u], xj = loop[j][u];
                if ((yi > point[v]) != (yj > point[v]) && point[u] < (xj - xi) * (point[v] - yi) / (yj - yi) + xi)
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>Stand-in only: the face's boundary loops, outer loop first.</summary>
        public IList<IList<XYZ>> Loops { get; }

        /// <summary>Newell's normal of the outer loop.</summary>
        internal XYZ Normal
        {
            get
            {
                var loop = Loops[0];
                double x = 0, y = 0, z = 0;
                for (var i = 0; i < loop.Count; i++)
                {
                    var a = loop[i];
                    var b = loop[(i + 1) % loop.Count];
                    x += (a.Y - b.Y) * (a.Z + b.Z);
                    y += (a.Z - b.Z) * (a.X + b.X);
                    z += (a.X - b.X) * (a.Y + b.Y);
                }
                var n = new XYZ(x, y, z);
                return n.IsZeroLength() ? XYZ.Zero : n.Normalize();
            }
        }

        private double SignedArea(IList<XYZ> loop)
        {
            var sum = XYZ.Zero;
            for (var i = 0; i < loop.Count; i++)
                sum += loop[i].CrossProduct(loop[(i + 1) % loop.Count]);
            return sum.DotProduct(Normal) / 2;
        }

        public Mesh Triangulate() => Triangulate(0.5);

        /// <summary>Fans the outer loop into triangles; the level of detail does not change a flat face.</summary>
        public Mesh Triangulate(double levelOfDetail)
        {
            var loop = Loops[0];
            var triangles = Enumerable.Range(1, System.Math.Max(0, loop.Count - 2)).Select(i => new[] { 0, i, i + 1 }).ToList();
            return new Mesh(loop, triangles);
        }

        internal abstract Face Transformed(Transform transform);
    }
}
