/*
 * Static extension helpers for Revit geometry that work independently of one another. They cover
 * point and curve elevation changes, tolerance-based point deduplication and comparison, an area
 * unit conversion, and copying curves between CurveLoop and CurveArray in their existing order.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;

namespace GeometryConverter;

internal static class Extensions
{
    public static XYZ Flat(this XYZ point, double Z = 0)
    {
        return new XYZ(point.X, point.Y, Z);
    }

    public static List<XYZ> DistinctXYZ(this IEnumerable<XYZ> points, int roundValue = 9)
    {
        // Points whose coordinates match after rounding to roundValue decimals fall into one
        // group, and only the first point of each group is kept, in first-seen order. For example,
        // with roundValue 2, (1.004,0,0) and (1.001,0,0) both round to (1.00,0,0), so only the
        // first survives.
        return points.GroupBy(x => new { X = Math.Round(x.X, roundValue), Y = Math.Round(x.Y, roundValue), Z = Math.Round(x.Z, roundValue) })
                     .Select(x => x.First())
                     .ToList();
    }


    public static Curve TranslateToZero(this Curve curve)
    {
        // The offset uses only the start point's Z, so a sloped curve ends with its start at Z 0
        // while its end keeps its relative height.
        return curve.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * -curve.GetEndPoint(0).Z));
    }

    public static Curve TranslateToZ(this Curve curve, double Z = 0)
    {
        // The offset is Z minus the start point's Z: a curve starting at Z 3 with Z 10 moves up by
        // 7.
        return curve.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * (Z - curve.GetEndPoint(0).Z)));
    }

    public static bool CompareXYZLists(this List<XYZ> points1, List<XYZ> points2, double toleranceDistance = 1.0E-09)
    {
        bool flag = points1.Count.Equals(points2.Count);
        if (flag)
        {
            int num = points1.Count;
            for (int i = 0; i < num; i++)
            {
                double num2 = points1[i].DistanceTo(points2[i]);
                // Points are paired by index, so the same points in another order count as
                // different; a distance exactly equal to the tolerance already fails.
                bool flag2 = num2 >= toleranceDistance;
                if (flag2)
                {
                    return false;
                }
            }
            return true;
        }
        // Reaching here means the counts differ, so flag is false.
        return flag;
    }

    /// <summary>
    /// Square feet to square metres.
    /// </summary>
    public static double Sqft2MeterSquare(this double value)
    {
        // One foot is 0.3048 m, and 0.3048 squared is 0.09290304, so 100 sq ft gives 9.290304 m².
        return value * 0.09290304;
    }

    public static CurveArray ToCurveArray(this CurveLoop curveLoop)
    {
        CurveArray curveArray = new CurveArray();
        foreach (Curve item in curveLoop)
        {
            curveArray.Append(item);
        }
        return curveArray;
    }

    public static CurveLoop ToCurveLoop(this CurveArray curveArray)
    {
        CurveLoop curveLoop = new CurveLoop();
        foreach (Curve item in curveArray)
        {
            curveLoop.Append(item);
        }

        return curveLoop;
    }
}
