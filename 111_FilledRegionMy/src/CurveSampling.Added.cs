using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

// Members of 195's CurveSampling that the filled-region tools call: CoordinateExtensions, its other
// copy, is out of the build.
internal static partial class CurveSampling
{
    /// <summary>
    /// Treats the points as a closed ring: the last point is compared with the first. A point
    /// closer than the short-curve tolerance to its neighbour is removed and the same index is
    /// checked again.
    /// </summary>
    public static void RemoveShortSegments(this IList<XYZ> points, Document doc)
    {
        var i = 0;
        while (i < points.Count)
        {
            var j = i.Equals(points.Count - 1) ? 0 : i + 1;

            var distance = points[i].DistanceTo(points[j]);
            if (distance >= doc.Application.ShortCurveTolerance)
                i++;
            else
                points.RemoveAt(j);
        }
    }

    /// <summary>
    /// The point with each coordinate rounded to six decimals, so that points meant to be the
    /// same compare equal.
    /// </summary>
    public static XYZ ToRounded(this XYZ point) => point.RoundXYZ(6);
}
