// Stand-in for the host (Revit API): a planar face of a solid, computed for real.
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Builds a flat face from ordered boundary loops, taking its normal from the outer loop's
    /// corners and its origin from that loop's first corner, then tests curve hits and point
    /// projections against the loops in the face's own 2D frame.
    /// </summary>
    public class PlanarFace : Face
    {
        /// <summary>
        /// Revit's PlanarFace has no public constructor; real faces come from element geometry.
        /// </summary>
        public PlanarFace(IList<CurveLoop> loops) : base(loops)
        {
            var p = Loops[0].Select(c => c.GetEndPoint(0)).ToList();
            XYZ n = XYZ.Zero;
            for (int i = 0; i < p.Count; i++)
                n += p[i].CrossProduct(p[(i + 1) % p.Count]);
            FaceNormal = n.Normalize();
            Origin = p[0];
        }
        /// <summary>Stand-in only: a flat face bounded by the given polygons (their corners in order).</summary>
        public PlanarFace(IList<IList<XYZ>> loops) : this(loops.Select(l => CurveLoop.Create(Enumerable.Range(0, l.Count).Select(i => (Curve)Line.CreateBound(l[i], l[(i + 1) % l.Count])).ToList())).ToList()) { }

        public XYZ FaceNormal { get; }
        public override SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
        {
            results = new IntersectionResultArray();
            XYZ a = curve.GetEndPoint(0), b = curve.GetEndPoint(1);
            double da = (a - Origin).DotProduct(FaceNormal), db = (b - Origin).DotProduct(FaceNormal);
            if (da * db > 0 || da == db)
                return SetComparisonResult.Disjoint;
            XYZ hit = a + (b - a) * (da / (da - db));
            if (!Inside(hit))
                return SetComparisonResult.Disjoint;
            results.Add(new IntersectionResult { XYZPoint = hit, Parameter = curve.Project(hit).Parameter });
            return SetComparisonResult.Overlap;
        }
        private bool Inside(XYZ point)
        {
            if (OnBoundary(point))
                return true;
            XYZ u = Loops[0].First().GetEndPoint(1) - Origin;
            u = u.Normalize();
            XYZ v = FaceNormal.CrossProduct(u);
            bool inside = false;
            foreach (var loop in Loops)
            {
                var p = loop.Select(c => c.GetEndPoint(0) - Origin).Select(q => new UV(q.DotProduct(u), q.DotProduct(v))).ToList();
                var t = new UV((point - Origin).DotProduct(u), (point - Origin).DotProduct(v));
                for (int i = 0, j = p.Count - 1; i < p.Count; j = i++)
                    if ((p[i].V > t.V) != (p[j].V > t.V) && t.U < (p[j].U - p[i].U) * (t.V - p[i].V) / (p[j].V - p[i].V) + p[i].U)
                        inside = !inside;
            }
            return inside;
        }
        public XYZ Origin { get; }

        public override IntersectionResult Project(XYZ point)
        {
            double distance = (point - Origin).DotProduct(FaceNormal);
            XYZ projected = point - FaceNormal * distance;
            bool onFace = Inside(projected) || Loops.Any(loop => loop.Any(c => c.Distance(projected) < 1e-9));
            return onFace ? new IntersectionResult { XYZPoint = projected, UVPoint = ToUV(projected), Distance = System.Math.Abs(distance) } : null;
        }

        internal override Face Transformed(Transform transform) =>
            new PlanarFace(Loops.Select(l => CurveLoop.CreateViaTransform(l, transform)).ToList());

        /// <summary>The face's U direction: along its outer loop's first edge.</summary>
        public XYZ XVector => Frame().U;

        /// <summary>The face's V direction: the normal crossed with the U direction.</summary>
        public XYZ YVector => Frame().V;
    }
}
