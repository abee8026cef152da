// Stand-in for the host (Revit API): creates solids; extrusions of planar loops are built for real.
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public static class GeometryCreationUtilities
    {
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist, SolidOptions options) =>
            CreateExtrusionGeometry(profileLoops, extrusionDir, extrusionDist);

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
        /// <summary>The solid swept by the profile turning about the frame's Z axis from one angle to another: planar faces between the
        /// profile's points at 24 steps a turn.</summary>
        public static Solid CreateRevolvedGeometry(Frame coordinateFrame, IList<CurveLoop> profileLoops, double startAngle, double endAngle)
        {
            if (profileLoops == null || profileLoops.Count == 0 || endAngle <= startAngle)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The loops or the angles are not valid.");
            int steps = System.Math.Max(1, (int)System.Math.Ceiling(24 * (endAngle - startAngle) / (2 * System.Math.PI)));
            var faces = new List<Face>();
            foreach (var loop in profileLoops)
            {
                var p = loop.SelectMany(c => c.Tessellate().Take(c.Tessellate().Count - 1)).ToList();
                for (int j = 0; j < steps; j++)
                {
                    var r0 = Transform.CreateRotationAtPoint(coordinateFrame.BasisZ, startAngle + (endAngle - startAngle) * j / steps, coordinateFrame.Origin);
                    var r1 = Transform.CreateRotationAtPoint(coordinateFrame.BasisZ, startAngle + (endAngle - startAngle) * (j + 1) / steps, coordinateFrame.Origin);
                    for (int i = 0; i < p.Count; i++)
                    {
                        XYZ a = r0.OfPoint(p[i]), b = r0.OfPoint(p[(i + 1) % p.Count]), c = r1.OfPoint(p[(i + 1) % p.Count]), d = r1.OfPoint(p[i]);
                        var corners = new List<XYZ> { a, b, c, d }.Distinct(new XyzComparer()).ToList();
                        if (corners.Count >= 3) faces.Add(new PlanarFace(new List<CurveLoop> { Polygon(corners) }));
                    }
                }
            }
            return new Solid(faces);
        }

        public static Solid CreateRevolvedGeometry(Frame coordinateFrame, IList<CurveLoop> profileLoops, double startAngle, double endAngle, SolidOptions options) =>
            CreateRevolvedGeometry(coordinateFrame, profileLoops, startAngle, endAngle);

        private sealed class XyzComparer : IEqualityComparer<XYZ>
        {
            public bool Equals(XYZ x, XYZ y) => x.IsAlmostEqualTo(y, 1e-9);

            public int GetHashCode(XYZ obj) => 0;
        }

        /// <summary>Closed profiles: the extrusion of the first to the last. Open profiles (polylines with as many points
        /// each): the open shell between them, one face (the four corners) between each pair of neighbouring segments.</summary>
        public static Solid CreateLoftGeometry(IList<CurveLoop> profileLoops, SolidOptions options)
        {
            if (profileLoops.Count > 1 && profileLoops[0].IsOpen())
            {
                var rows = profileLoops.Select(l => l.Select(c => c.GetEndPoint(0)).Concat(new[] { l.Last().GetEndPoint(1) }).ToList()).ToList();
                if (rows.Any(r => r.Count != rows[0].Count))
                    throw new Autodesk.Revit.Exceptions.ArgumentException("The open profiles do not have as many points each.");
                var shell = new List<Face>();
                for (int k = 0; k + 1 < rows.Count; k++)
                    for (int i = 0; i + 1 < rows[k].Count; i++)
                    {
                        var corners = new List<XYZ> { rows[k][i], rows[k][i + 1], rows[k + 1][i + 1], rows[k + 1][i] }.Distinct(new XyzComparer()).ToList();
                        if (corners.Count >= 3)
                            shell.Add(new PlanarFace(new List<CurveLoop> { Polygon(corners) }));
                    }
                return new Solid(shell);
            }
            var first = profileLoops.First();
            var last = profileLoops.Last();
            XYZ shift = last.First().GetEndPoint(0) - first.First().GetEndPoint(0);
            return CreateExtrusionGeometry(new List<CurveLoop> { first }, shift, shift.GetLength());
        }
        /// <summary>Sweeps the profiles along a path of one straight line: the extrusion of the profiles along the line, by its length (other paths are not swept here).</summary>
        public static Solid CreateSweptGeometry(CurveLoop sweepPath, int pathAttachmentCrvIdx, double pathAttachmentParam, IList<CurveLoop> profileLoops)
        {
            var curves = sweepPath.ToList();
            if (curves.Count != 1 || !(curves[0] is Line line))
                throw new Autodesk.Revit.Exceptions.ArgumentException("Only a path of one straight line is swept here.");
            return CreateExtrusionGeometry(profileLoops, line.Direction, line.Length);
        }

        /// <summary>Blends each profile into the next, joining their vertices in order (the loops stand where they are on the path); ends are capped.</summary>
        public static Solid CreateSweptBlendGeometry(Curve pathCurve, IList<double> pathParams, IList<CurveLoop> profileLoops, ICollection<VertexPair> vertexPairs)
        {
            var rings = profileLoops.Select(l => l.Select(c => c.GetEndPoint(0)).ToList()).ToList();
            if (rings.Count < 2 || pathParams.Count != rings.Count || rings.Any(r => r.Count != rings[0].Count))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The profiles do not match the path parameters or each other.");
            var faces = new List<Face> { new PlanarFace(new List<CurveLoop> { profileLoops.First() }), new PlanarFace(new List<CurveLoop> { profileLoops.Last() }) };
            for (int k = 0; k + 1 < rings.Count; k++)
                for (int i = 0; i < rings[k].Count; i++)
                {
                    int j = (i + 1) % rings[k].Count;
                    faces.Add(new PlanarFace(new List<CurveLoop> { Polygon(new List<XYZ> { rings[k][i], rings[k][j], rings[k + 1][j] }) }));
                    faces.Add(new PlanarFace(new List<CurveLoop> { Polygon(new List<XYZ> { rings[k][i], rings[k + 1][j], rings[k + 1][i] }) }));
                }
            return new Solid(faces);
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
