// Stand-in for the host (Revit API): finds the top and bottom faces of host elements.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class HostObjectUtils
    {
        public static IList<Reference> GetBottomFaces(HostObject hostObject) => Faces(hostObject, n => n.Z < -1e-9);

        private static IList<Reference> Faces(HostObject hostObject, System.Func<XYZ, bool> side) =>
            hostObject.get_Geometry(new Options()).OfType<Solid>().SelectMany(s => s.Faces.Cast<Face>())
                .Where(f => side(f.ComputeNormal(UV.Zero))).Select(f => new Reference(hostObject, f)).ToList();

        public static IList<Reference> GetTopFaces(HostObject hostObject) => Faces(hostObject, n => n.Z > 1e-9);
    }
}
