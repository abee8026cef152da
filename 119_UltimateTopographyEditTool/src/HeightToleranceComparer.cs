using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Compares points by their elevation within a tolerance.
/// </summary>
internal sealed class HeightToleranceComparer : IEqualityComparer<(XYZ, double)>
{
    private readonly double _tolerance;

    public HeightToleranceComparer(double tolerance) => this._tolerance = tolerance;

    public bool Equals((XYZ, double) x, (XYZ, double) y)
    {
        // Only the height in Item2 is compared; the XYZ is ignored. Tolerance matching is not
        // transitive, so grouping depends on input order.
        return Math.Abs(x.Item2 - y.Item2) < this._tolerance;
    }

    public int GetHashCode((XYZ, double) obj)
    {
        // Heights within a band of 10 share a hash, e.g. 3 and 9 both give 0; values straddling a
        // band edge hash apart even when Equals holds.
        return (int)(obj.Item2 / 10);
    }
}
