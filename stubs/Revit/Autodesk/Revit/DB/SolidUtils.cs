// Stand-in for the host (Revit API): copies and moves solids.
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
        public static TriangulatedSolidOrShell TessellateSolidOrShell(Solid solid, SolidOrShellTessellationControls controls) => new TriangulatedSolidOrShell(solid);
    }
}
