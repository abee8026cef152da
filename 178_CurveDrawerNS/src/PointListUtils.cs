using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Points without repeats: a point whose coordinates, rounded to the given number of decimals, equal
/// those of an earlier point is left out; the order is kept.
/// </summary>
internal static class PointListUtils
{
    public static IList<XYZ> RemoveDuplicates(IEnumerable<XYZ> points, int digits)
    {
        var seen = new HashSet<(double, double, double)>();
        return points.Where(p => seen.Add((Math.Round(p.X, digits), Math.Round(p.Y, digits), Math.Round(p.Z, digits)))).ToList();
    }
}
