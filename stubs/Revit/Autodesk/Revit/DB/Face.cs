// Stand-in for the host (Revit API): a face of a solid: here a planar polygon with holes, computed for real.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class Face : GeometryObject
    {
        protected Face(IList<CurveLoop> loops)
        {
            Loops = loops.ToList();
        }

        public double Area
        {
            get
            {
                double area = 0;
                foreach (var loop in Loops)
                {
                    var p = loop.Select(c => c.GetEndPoint(0)).ToList();
                    XYZ sum = XYZ.Zero;
                    for (int i = 0; i < p.Count; i++)
                        sum += p[i].CrossProduct(p[(i + 1) % p.Count]);
                    area += (Loops.IndexOf(loop) == 0 ? 1 : -1) * sum.GetLength() / 2;
                }
                return area;
            }
        }

        public XYZ ComputeNormal(UV point) => Normal;

        /// <summary>Stand-in only: an edge id that the same segment gets in every face (its rounded end points, either way round).</summary>
        private static int EdgeId(Curve curve)
        {
            string Key(XYZ p) => $"{System.Math.Round(p.X, 6)},{System.Math.Round(p.Y, 6)},{System.Math.Round(p.Z, 6)}";
            var ends = new[] { Key(curve.GetEndPoint(0)), Key(curve.GetEndPoint(1)) }.OrderBy(k => k, System.StringComparer.Ordinal);
            return string.Join("|", ends).GetHashCode() & int.MaxValue;
        }

        public EdgeArrayArray EdgeLoops
        {
            get
            {
                var result = new EdgeArrayArray();
                foreach (var loop in Loops)
                {
                    var edges = new EdgeArray();
                    edges.AddRange(loop.Select(c => new Edge(c) { Id = EdgeId(c) }));
                    result.Add(edges);
                }
                return result;
            }
        }

        public IList<CurveLoop> GetEdgesAsCurveLoops() => Loops.ToList();

        public SetComparisonResult Intersect(Curve curve) => Intersect(curve, out _);

        public abstract SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results);

        protected List<CurveLoop> Loops { get; }

        /// <summary>Newell's normal of the outer loop.</summary>
        internal XYZ Normal
        {
            get
            {
                var loop = Outline;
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

        /// <summary>Stand-in only: the corners of the outer loop, in order.</summary>
        public IList<XYZ> Outline => Loops.Count == 0 ? new List<XYZ>() : Loops[0].SelectMany(c => c.Tessellate().Take(c.Tessellate().Count - 1)).ToList();

        internal abstract Face Transformed(Transform transform);

        /// <summary>A fan of triangles over the outer loop.</summary>
        public Mesh Triangulate()
        {
            var outline = Outline;
            return new Mesh(outline, Enumerable.Range(1, System.Math.Max(0, outline.Count - 2)).Select(i => (0, i, i + 1)));
        }

        /// <summary>The level of detail does not change a flat face.</summary>
        public Mesh Triangulate(double levelOfDetail) => Triangulate();
    }
}
