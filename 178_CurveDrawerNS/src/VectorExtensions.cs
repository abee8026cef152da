/*
 * Point helpers for converting between Revit XYZ and the SharpDX and WPF 3D types, plus
 * rounding-based deduplication and a plane normal.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using SharpDX;
using System.Windows.Media.Media3D;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

static class VectorExtensions
{
    /// <summary>
    /// Keeps the first point of each group that rounds to the same coordinates, in input order, and
    /// returns the original unrounded points. Example: with 2 places, (1.004,0,0) and (1.001,0,0)
    /// both key to (1,0,0), so only the first is kept.
    /// </summary>
    public static List<XYZ> DistinctByRounding(this IEnumerable<XYZ> self, int places)
    {
        var checks = new HashSet<(double, double, double)>();
        var list = new List<XYZ>();
        foreach (var value in self)
        {
            (double, double, double) newValue = (Math.Round(value.X, places), Math.Round(value.Y, places), Math.Round(value.Z, places));
            var isnew = checks.Add(newValue);
            if (isnew)
            {
                list.Add(value);
            }
        }

        return list;
    }

    /// <summary>
    /// Uses only the first three points. The normal is flipped when needed so that its Z is never
    /// negative.
    /// </summary>
    public static XYZ ComputeNormal(this IList<XYZ> pts)
    {
        if (pts.Count < 3)
        {
            return null;
        }

        var v0 = pts[1].Subtract(pts[0]).Normalize();
        var v1 = pts[2].Subtract(pts[0]).Normalize();
        var nrm = v0.CrossProduct(v1).Normalize();
        if (nrm.Z < 0)
        {
            nrm = nrm.Negate();
        }

        return nrm;
    }

    /// <summary>
    /// X and Y are swapped in both directions, so XYZ(1,2,3) becomes Vector3(2,1,3) and converts
    /// back to XYZ(1,2,3). The float cast drops precision.
    /// </summary>
    public static Vector3 ToVector3(this XYZ p)
    {
        var pp = new Vector3((float)(p.Y), (float)p.X, (float)(p.Z));
        return pp;
    }
    public static XYZ ToXyz(this Vector3 p)
    {
        var pp = new XYZ(p.Y, p.X, p.Z);
        return pp;
    }
    public static XYZ ToXyz(this Vector3D p)
    {
        var pp = new XYZ(p.Y, p.X, p.Z);
        return pp;
    }
    public static XYZ ToXyz(this System.Windows.Media.Media3D.Point3D p)
    {
        var pp = new XYZ(p.Y, p.X, p.Z);
        return pp;
    }

    /// <summary>
    /// Uses the same per-coordinate Math.Round as DistinctByRounding, so midpoints round to even.
    /// </summary>
    public static XYZ RoundTo(this XYZ p, int digits)
    {
        return new XYZ(Math.Round(p.X, digits), Math.Round(p.Y, digits), Math.Round(p.Z, digits));
    }
}
