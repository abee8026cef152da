using System.Collections.Generic;
using Autodesk.Revit.DB;

internal static partial class PointConversions
{
    /// <summary>
    /// True when the closed polygon through the points runs clockwise seen from above (+Z): its
    /// signed area in plan is negative. The last point joins back to the first.
    /// </summary>
    public static bool IsClockWise(List<XYZ> points, Document document)
    {
        double doubledArea = 0;
        for (var i = 0; i < points.Count; i++)
        {
            var next = points[(i + 1) % points.Count];
            doubledArea += points[i].X * next.Y - next.X * points[i].Y;
        }

        return doubledArea < 0;
    }
}
