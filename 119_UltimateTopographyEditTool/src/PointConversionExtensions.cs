using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Copies X, Y and Z as they are, with no unit or coordinate change between Revit and CGAL.
/// </summary>
internal static class PointConversionExtensions
{
    internal static CGALDotNetGeometry.Numerics.Point3d ToPoint3d(this XYZ xyz)
    {
        return new CGALDotNetGeometry.Numerics.Point3d(xyz.X, xyz.Y, xyz.Z);
    }

    internal static CGALDotNetGeometry.Numerics.Vector3d ToVector3d(this XYZ xyz)
    {
        return new CGALDotNetGeometry.Numerics.Vector3d(xyz.X, xyz.Y, xyz.Z);
    }

    internal static XYZ ToXYZ(this CGALDotNetGeometry.Numerics.Point3d xyz)
    {
        return new XYZ(xyz.x, xyz.y, xyz.z);
    }
}
