/*
 * Extension methods convert Revit XYZ values into CGALDotNetGeometry Point3d and Vector3d and turn
 * Point3d back into XYZ, copying X, Y and Z one for one with no scaling or axis change.
 */
using Autodesk.Revit.DB;
using CGALDotNetGeometry.Numerics;
using System.Runtime.CompilerServices;
using Point3d = CGALDotNetGeometry.Numerics.Point3d;
using Vector3d = CGALDotNetGeometry.Numerics.Vector3d;
namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS.TriangulationTopoElementNS
{
    internal static class TriangulationTopoElementExtensions
    {

        internal static Point3d ToPoint3d(this XYZ xyz)
        {
            return new Point3d(xyz.X, xyz.Y, xyz.Z);
        }

        /// <summary>
        /// Builds a vector from the same three components, so an XYZ can serve as a direction
        /// rather than a position.
        /// </summary>
        internal static Vector3d ToVector3d(this XYZ point)
        {
            return new Vector3d(point.X, point.Y, point.Z);
        }
        /// <summary>
        /// Reverses ToPoint3d, so a round trip gives back the same coordinates.
        /// </summary>
        internal static XYZ ToXYZ(this Point3d point)
        {
            return new XYZ(point.x, point.y, point.z);
        }
    }
}
