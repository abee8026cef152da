/*
 * Compares point-value pairs by their number alone, for grouping values closer than a set delta.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ConvexHullNS;

internal class ClosenessComparer : IEqualityComparer<(XYZ, double)>
{
    private readonly double _delta;

    public ClosenessComparer(double delta)
    {
        _delta = delta;
    }

    public bool Equals((XYZ, double) x, (XYZ, double) y)
    {
        // The point is ignored: with delta 1e-7, 0.5 and 0.50000005 match.
        return Math.Abs(x.Item2 - y.Item2) < _delta;
    }

    public int GetHashCode((XYZ, double) obj)
    {
        return (int)(obj.Item2 / Angle.Epsilon_22);
    }
}
