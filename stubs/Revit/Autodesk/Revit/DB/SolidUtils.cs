// Stand-in for the host (Revit API): copies and moves solids.
using System;
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public static class SolidUtils
    {
        public static Solid Clone(Solid solid) => CreateTransformed(solid, Transform.Identity);
        public static Solid CreateTransformed(Solid solid, Transform transform) =>
            solid.Prisms != null && transform.BasisX.IsAlmostEqualTo(XYZ.BasisX) && transform.BasisY.IsAlmostEqualTo(XYZ.BasisY) && transform.BasisZ.IsAlmostEqualTo(XYZ.BasisZ)
                ? PrismCells.ToSolid(solid.Prisms.Translate(transform.Origin))
                : new Solid(solid.Faces.Select(f => (Face)new PlanarFace(f.GetEdgesAsCurveLoops().Select(l => CurveLoop.CreateViaTransform(l, transform)).ToList())));
        /// <summary>The solid's separate volumes: faces that share a corner belong to one volume; a solid of one volume comes back as it is.</summary>
        public static IList<Solid> SplitVolumes(Solid solid)
        {
            var faces = solid.Faces.Cast<Face>().ToList();
            var volume = Enumerable.Range(0, faces.Count).ToArray();
            int Root(int i) => volume[i] == i ? i : volume[i] = Root(volume[i]);
            var corners = faces.Select(f => new HashSet<(double, double, double)>(f.GetEdgesAsCurveLoops().SelectMany(l => l).Select(c => c.GetEndPoint(0)).Select(p => (Math.Round(p.X, 6), Math.Round(p.Y, 6), Math.Round(p.Z, 6))))).ToList();
            for (int i = 0; i < faces.Count; i++)
                for (int j = i + 1; j < faces.Count; j++)
                    if (corners[i].Overlaps(corners[j]))
                        volume[Root(j)] = Root(i);
            var groups = Enumerable.Range(0, faces.Count).GroupBy(Root).ToList();
            return groups.Count <= 1 ? new List<Solid> { solid } : groups.Select(g => new Solid(g.Select(i => faces[i]))).ToList();
        }
        public static TriangulatedSolidOrShell TessellateSolidOrShell(Solid solid, SolidOrShellTessellationControls controls) => new TriangulatedSolidOrShell(solid);
    }
}
