using System;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The boxes of lines and the test of a point against a box.
/// </summary>
internal static class LineHelper
{
    /// <summary>The box of the line's ends, widened by the tolerance across and by the height tolerance up and down.</summary>
    public static RTree.Rectangle GetRectangle(this IRevitLine line, double tolerance, double heightTolerance)
    {
        EnvPoint a = line.GetEndPoint(0);
        EnvPoint b = line.GetEndPoint(1);
        return new RTree.Rectangle(
            (float)(Math.Min(a.X, b.X) - tolerance), (float)(Math.Min(a.Y, b.Y) - tolerance),
            (float)(Math.Max(a.X, b.X) + tolerance), (float)(Math.Max(a.Y, b.Y) + tolerance),
            (float)(Math.Min(a.Z, b.Z) - heightTolerance), (float)(Math.Max(a.Z, b.Z) + heightTolerance));
    }

    /// <summary>The point lies in the box (its edges included).</summary>
    public static bool IsPointInTheRectangle(EnvPoint point, RTree.Rectangle rectangle)
    {
        double[] coordinates = { point.X, point.Y, point.Z };
        for (int i = 0; i < 3; i++)
        {
            var dimension = rectangle.get(i).Value;
            if (coordinates[i] < dimension.min || coordinates[i] > dimension.max)
                return false;
        }
        return true;
    }
}
