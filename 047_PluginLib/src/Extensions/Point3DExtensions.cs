/*
 * Converts a MathNet Point3D into a Revit XYZ with the same coordinates.
 */
using Autodesk.Revit.DB;
using MathNet.Spatial.Euclidean;

namespace PluginLib.Extensions
{
    public static class Point3DExtensions
    {
        public static XYZ ToXyz(this Point3D p)
        {
            return new XYZ(p.X, p.Y, p.Z);
        }
    }
}
