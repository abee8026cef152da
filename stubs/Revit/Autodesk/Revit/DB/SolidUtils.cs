// Stand-in for the host (Revit API): operations on solids.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class SolidUtils
    {
        public static Solid CreateTransformed(Solid solid, Transform transform) =>
            new Solid(solid.Faces.Select(f => new Face(f.Outline.Select(transform.OfPoint).ToList())));
    }
}
