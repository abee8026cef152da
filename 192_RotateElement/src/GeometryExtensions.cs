/*
 * Small helpers: copy an XYZ with a new Z value, and convert degrees to radians, so 180 gives PI.
 */
using System;
using Autodesk.Revit.DB;

internal static class GeometryExtensions
{
    public static XYZ WithZ(this XYZ point, double z)
    {
        return new XYZ(point.X, point.Y, z);
    }

    public static double ToRadians(this double angle)
    {
        return angle * Math.PI / 180;
    }
}
