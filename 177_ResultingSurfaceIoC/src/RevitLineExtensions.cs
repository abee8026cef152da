using System.Collections.Generic;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The tests of a point against a line, and of two lines' directions, that the triangle classes ask a line.
/// </summary>
internal static class RevitLineExtensions
{
    /// <summary>Whether the point lies on the line (its ends too), within the tolerance.</summary>
    public static bool IsPointInLine(this IRevitLine line, EnvPoint point, double tolerance) => line.Distance(point) < tolerance;

    /// <summary>Whether the point lies on the line between its ends (not at them), within the tolerance.</summary>
    public static bool IsPointInside(this IRevitLine line, EnvPoint point, double tolerance) =>
        line.Distance(point) < tolerance &&
        line.StartPoint.DistanceTo(point) >= tolerance && line.EndPoint.DistanceTo(point) >= tolerance;

    /// <summary>Whether the point lies on the line in plan (both taken at height 0).</summary>
    public static bool ContainsInProjectionOnXY(this IRevitLine line, EnvPoint point)
    {
        var flat = new EnvLine(new EnvPoint(line.StartPoint.X, line.StartPoint.Y, 0), new EnvPoint(line.EndPoint.X, line.EndPoint.Y, 0));
        return flat.Distance(new EnvPoint(point.X, point.Y, 0)) < GlobalTolerance.Value;
    }

    /// <summary>Whether the line's length equals the given length, within the tolerance.</summary>
    public static bool IsEqual(this IRevitLine line, double length) => System.Math.Abs(line.Length - length) < GlobalTolerance.Value;

    /// <summary>Whether the line fits inside the given length (is shorter than it).</summary>
    public static bool IsPointInside(this IRevitLine line, double length) => line.Length < length;

    /// <summary>
    /// The points where the line was cut by the others (its two ends, once the lines are split at their
    /// mutual intersections), with their parameters.
    /// </summary>
    public static IList<(EnvPoint Point, double Param)> AllIntersectPoints(this IRevitLine line) =>
        new List<(EnvPoint Point, double Param)> { (line.StartPoint, line.GetEndParameter(0)), (line.EndPoint, line.GetEndParameter(1)) };

    /// <summary>The line as it runs in its contour: turned when it runs against the walk.</summary>
    public static IRevitLine Dto(this IRevitLine line, bool reversed) => reversed ? line.CreateReversed() : line;

    /// <summary>The line's two ends, start first.</summary>
    public static IList<EnvPoint> GetEndPoints(this IRevitLine line) => new List<EnvPoint> { line.GetEndPoint(0), line.GetEndPoint(1) };

    /// <summary>Whether the two lines run the same way, within the tolerance.</summary>
    public static bool EqualDirection(this IRevitLine line, IRevitLine other, double tolerance) =>
        line.Direction.IsAlmostEqualTo(other.Direction, tolerance);
}
