// Stand-in for the host (Revit API): finds the top, bottom and side faces of a host.
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public static class HostObjectUtils
    {
        private static IList<Reference> Faces(HostObject host, double sign)
        {
            var solid = host.get_Geometry(new Options())?.OfType<Solid>().FirstOrDefault();
            var references = new List<Reference>();
            for (int i = 0; solid != null && i < solid.Faces.Count; i++)
                if (solid.Faces[i] is PlanarFace face && face.FaceNormal.Z * sign > 0.5)
                    references.Add(new Reference(host, face) { GeometryIndex = i });
            return references;
        }
        public static IList<Reference> GetBottomFaces(HostObject host) => Faces(host, -1);
        /// <summary>A wall's faces that look out to the given side (its orientation for the exterior).</summary>
        public static IList<Reference> GetSideFaces(HostObject hostObject, ShellLayerType shellLayerType)
        {
            var outward = (hostObject as Wall)?.Orientation ?? XYZ.BasisY;
            if (shellLayerType == ShellLayerType.Interior)
                outward = outward.Negate();
            var solid = hostObject.get_Geometry(new Options())?.OfType<Solid>().FirstOrDefault();
            var references = new List<Reference>();
            for (int i = 0; solid != null && i < solid.Faces.Count; i++)
                if (solid.Faces[i] is PlanarFace face && face.FaceNormal.DotProduct(outward) > 0.99)
                    references.Add(new Reference(hostObject, face) { GeometryIndex = i });
            return references;
        }
        public static IList<Reference> GetTopFaces(HostObject host) => Faces(host, 1);
    }
}
