using System;
using Autodesk.Revit.DB;

/// <summary>
/// Turns the point handles' solids: a copy of the solid rotated about an axis through a point, by
/// an angle in degrees.
/// </summary>
internal static class GeometryOperations
{
    public static Solid Rotate(Solid solid, XYZ origin, XYZ axis, double degrees)
    {
        return SolidUtils.CreateTransformed(solid, Transform.CreateRotationAtPoint(axis, degrees * Math.PI / 180, origin));
    }
}
