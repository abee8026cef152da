// Stand-in for the host (Revit API): creates solids; extrusions of planar loops are built for real.
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public static class GeometryCreationUtilities
    {
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
        {
            if (profileLoops == null || profileLoops.Count == 0 || extrusionDist <= 0)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The loops or the distance are not valid.");
            XYZ d = extrusionDir.Normalize() * extrusionDist;
            if (System.Math.Abs(System.Math.Abs(extrusionDir.Normalize().Z) - 1) < 1e-9)
            {
                double z = profileLoops[0].First().GetEndPoint(0).Z;
                return PrismCells.ToSolid(PrismCells.FromLoops(profileLoops, System.Math.Min(z, z + d.Z), System.Math.Max(z, z + d.Z)));
            }
            var faces = new List<Face>();
            var bottom = new List<CurveLoop>();
            var top = new List<CurveLoop>();
            for (int k = 0; k < profileLoops.Count; k++)
            {
                var p = profileLoops[k].SelectMany(c => c.Tessellate().Take(c.Tessellate().Count - 1)).ToList();
                XYZ area = XYZ.Zero;
                for (int i = 0; i < p.Count; i++)
                    area += p[i].CrossProduct(p[(i + 1) % p.Count]);
                if ((area.DotProduct(d) > 0) != (k == 0))
                    p.Reverse();
                top.Add(Polygon(p.Select(q => q + d).ToList()));
                var reversed = p.ToList();
                reversed.Reverse();
                bottom.Add(Polygon(reversed));
                for (int i = 0; i < p.Count; i++)
                {
                    XYZ a = p[i], b = p[(i + 1) % p.Count];
                    faces.Add(new PlanarFace(new List<CurveLoop> { Polygon(new List<XYZ> { a, b, b + d, a + d }) }));
                }
            }
            faces.Insert(0, new PlanarFace(top));
            faces.Insert(0, new PlanarFace(bottom));
            return new Solid(faces);
        }
        public static Solid CreateLoftGeometry(IList<CurveLoop> profileLoops, SolidOptions options)
        {
            var first = profileLoops.First();
            var last = profileLoops.Last();
            XYZ shift = last.First().GetEndPoint(0) - first.First().GetEndPoint(0);
            return CreateExtrusionGeometry(new List<CurveLoop> { first }, shift, shift.GetLength());
        }
        private static CurveLoop Polygon(IList<XYZ> points)
        {
            var loop = new CurveLoop();
            for (int i = 0; i < points.Count; i++)
                loop.Append(Line.CreateBound(points[i], points[(i + 1) % points.Count]));
            return loop;
        }
    }
}
