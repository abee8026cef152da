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
                    edges.AddRange(loop.Select(c => new Edge(c) { Id = EdgeId(c), Face = this }));
                    result.Add(edges);
                }
                return result;
            }
        }

        public XYZ Evaluate(UV point)
        {
            var (origin, u, v) = Frame();
            return origin + u * point.U + v * point.V;
        }

        /// <summary>Stand-in only: the face's UV frame: the outer loop's first corner, its first edge and the normal crossed with it.</summary>
        internal (XYZ Origin, XYZ U, XYZ V) Frame()
        {
            var outline = Outline;
            var u = (outline[1] - outline[0]).Normalize();
            return (outline[0], u, Normal.CrossProduct(u));
        }

        public BoundingBoxUV GetBoundingBox()
        {
            var uvs = Loops.SelectMany(l => l).Select(c => ToUV(c.GetEndPoint(0))).ToList();
            return new BoundingBoxUV(uvs.Min(p => p.U), uvs.Min(p => p.V), uvs.Max(p => p.U), uvs.Max(p => p.V));
        }

        public IList<CurveLoop> GetEdgesAsCurveLoops() => Loops.ToList();

        /// <summary>The regions the face is split into; no face is split here (the stand-in has no split-face tool), so none.</summary>
        public IList<Face> GetRegions() => new List<Face>();

        public bool HasRegions => GetRegions().Count > 0;

        public SetComparisonResult Intersect(Curve curve) => Intersect(curve, out _);

        public abstract SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results);

        /// <summary>Two flat faces meet along the line of their planes, where it runs inside both.</summary>
        public FaceIntersectionFaceResult Intersect(Face face, out Curve result)
        {
            result = null;
            XYZ n1 = Normal, n2 = face.Normal, d = n1.CrossProduct(n2);
            if (d.GetLength() < 1e-9)
                return FaceIntersectionFaceResult.NonIntersecting;
            double h1 = n1.DotProduct(Outline[0]), h2 = n2.DotProduct(face.Outline[0]);
            var point = (n2.CrossProduct(d) * h1 + d.CrossProduct(n1) * h2) / d.DotProduct(d);
            d = d.Normalize();
            foreach (var a in Spans(point, d))
                foreach (var b in face.Spans(point, d))
                {
                    double start = System.Math.Max(a.Start, b.Start), end = System.Math.Min(a.End, b.End);
                    if (end - start > 1e-9)
                    {
                        result = Line.CreateBound(point + d * start, point + d * end);
                        return FaceIntersectionFaceResult.Intersecting;
                    }
                }
            return FaceIntersectionFaceResult.NonIntersecting;
        }

        protected List<CurveLoop> Loops { get; }

        public ElementId MaterialElementId { get; internal set; } = ElementId.InvalidElementId;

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

        /// <summary>Stand-in only: whether the point lies on one of the face's edges.</summary>
        internal bool OnBoundary(XYZ point) => Loops.SelectMany(l => l).Any(c => c.Project(point).Distance < 1e-6);

        /// <summary>Stand-in only: the corners of the outer loop, in order.</summary>
        public IList<XYZ> Outline => Loops.Count == 0 ? new List<XYZ>() : Loops[0].SelectMany(c => c.Tessellate().Take(c.Tessellate().Count - 1)).ToList();

        /// <summary>The point of the face nearest to the given point, or null when the point does not project onto the face.</summary>
        public virtual IntersectionResult Project(XYZ point) => null;

        /// <summary>The reference to the face, when the geometry came with references.</summary>
        public Reference Reference { get; set; }

        /// <summary>Stand-in only: the solid the face belongs to.</summary>
        internal Solid Solid { get; set; }

        /// <summary>Stand-in only: the spans of the line point + t * direction (in the face's plane) that lie inside the face, as t ranges.</summary>
        private List<(double Start, double End)> Spans(XYZ point, XYZ direction)
        {
            var (origin, u, v) = Frame();
            double pu = (point - origin).DotProduct(u), pv = (point - origin).DotProduct(v), du = direction.DotProduct(u), dv = direction.DotProduct(v);
            var ts = new List<double>();
            foreach (var c in Loops.SelectMany(l => l))
            {
                UV a = ToUV(c.GetEndPoint(0)), b = ToUV(c.GetEndPoint(1));
                double eu = b.U - a.U, ev = b.V - a.V, den = du * ev - dv * eu;
                if (System.Math.Abs(den) < 1e-12)
                    continue;
                double t = ((a.U - pu) * ev - (a.V - pv) * eu) / den, s = ((a.U - pu) * dv - (a.V - pv) * du) / den;
                if (s >= -1e-9 && s < 1 - 1e-9)
                    ts.Add(t);
            }
            ts.Sort();
            var spans = new List<(double, double)>();
            for (int i = 0; i + 1 < ts.Count; i += 2)
                spans.Add((ts[i], ts[i + 1]));
            return spans;
        }

        /// <summary>Stand-in only: the point in the face's UV frame.</summary>
        internal UV ToUV(XYZ point)
        {
            var (origin, u, v) = Frame();
            return new UV((point - origin).DotProduct(u), (point - origin).DotProduct(v));
        }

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
