using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Treats two (point, elevation) pairs as equal when their elevations differ by less than the
/// tolerance; the points are ignored.
/// </summary>
internal sealed class ElevationComparer : IEqualityComparer<ValueTuple<XYZ, double>>
{
    readonly double tolerance;

    public ElevationComparer(double elevationTolerance)
    {
        tolerance = elevationTolerance;
    }

    public bool Equals(ValueTuple<XYZ, double> first, ValueTuple<XYZ, double> second)
        => Math.Abs(first.Item2 - second.Item2) < tolerance;

    /// <summary>
    /// Buckets elevations in steps of 10, so 12.0 and 19.9 both hash to 1; casting to int truncates
    /// toward zero, so -5 and 5 both hash to 0.
    /// </summary>
    public int GetHashCode(ValueTuple<XYZ, double> item)
        => (int)(item.Item2 / 10d);
}
