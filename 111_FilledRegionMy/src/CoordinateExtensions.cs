/*
 * Extension helpers for Revit XYZ, UV, curves and curve loops. They prune near-duplicate points of
 * a closed polygon, copy points and turn them into Point geometry. They also move curves or loops
 * vertically, either to zero or to a given elevation. Every method except RemoveShortSegments and
 * EnsureCounterclockwise returns a new object and leaves its input untouched.
 */
#region Namespaces
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
#endregion

/// <summary>
/// Методы расширения для объектов Xyz
/// </summary>
internal static class CoordinateExtensions
{
    #region Public methods

    /// <summary>
    /// Treats the list as a closed polygon, so the last point is compared with the first. When a
    /// point is closer to its successor than the application's short-curve tolerance, that
    /// successor is removed and i stays put, so the new neighbour is checked too. For example, with
    /// points A, B, C and A–B below tolerance, B is dropped and A is then compared with C.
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

    public static UV CloneUV(this UV point)
    {
        return new UV(point.U, point.V);
    }

    public static XYZ CloneXYZ(this XYZ point)
    {
        return new XYZ(point.X, point.Y, point.Z);
    }

    public static Point ToPoint(this XYZ point)
    {
        return Point.Create(point);
    }


    public static List<Point> ToPoints(this List<XYZ> points)
    {
        return points
            .Select(p => p.ToPoint())
            .ToList();
    }

    public static List<XYZ> TransformPoints(this List<XYZ> points)
    {
        return points
            .Select(p => p.CloneXYZ())
            .ToList();
    }


    public static XYZ WithElevation(this XYZ point, double z)
    {
        return new XYZ(point.X, point.Y, z);
    }

    public static List<XYZ> SetElevations(this List<XYZ> points, double z)
    {
        return points
            .Select(p => p.WithElevation(z))
            .ToList();
    }

    /// <summary>
    /// Shifts the whole curve by minus the Z of its start point, so the start lands at Z = 0. A
    /// start at Z = 5 moves every point down by 5, and a sloped curve keeps its slope.
    /// </summary>
    public static Curve FlattenCurve(this Curve curve)
    {
        return curve
            .CreateTransformed(
                Transform.CreateTranslation(
                    XYZ.BasisZ * -curve.GetEndPoint(0).Z));
    }

    public static Curve SetCurveElevation(this Curve curve, double z)
    {
        return curve
            .CreateTransformed(
                Transform.CreateTranslation(
                    XYZ.BasisZ * (z - curve.GetEndPoint(0).Z)));
    }

    /// <summary>
    /// As with curves, the offset comes from the start point of the first curve only; an empty loop
    /// makes First throw.
    /// </summary>
    public static CurveLoop FlattenLoop(this CurveLoop curveLoop)
    {
        return CurveLoop
            .CreateViaTransform(
                curveLoop,
                Transform.CreateTranslation(
                    XYZ.BasisZ * -curveLoop.First().GetEndPoint(0).Z));
    }

    public static CurveLoop SetLoopElevation(this CurveLoop curveLoop, double z)
    {
        return CurveLoop
            .CreateViaTransform(
                curveLoop,
                Transform.CreateTranslation(
                    XYZ.BasisZ *
                    (z - curveLoop.First().GetEndPoint(0).Z)));
    }

    /// <summary>
    /// Flips the loop in place when it is not counterclockwise viewed along +Z, and returns that
    /// same instance.
    /// </summary>
    public static CurveLoop EnsureCounterclockwise(this CurveLoop curveLoop)
    {
        if (!curveLoop.IsCounterclockwise(XYZ.BasisZ))
            curveLoop.Flip();
        return curveLoop;
    }
    #endregion
}
