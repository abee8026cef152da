using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Joins the lines' ends: ends closer than the distance become one point object, which the lines then share (the
/// line builder counts lines as joined only when they share an end object). Lines whose two ends become one are
/// dropped.
/// </summary>
internal sealed class LineMerger : ILineOffsetter
{
    public IList<IRevitLine> OffsetLines(IList<IRevitLine> lines, double distance)
    {
        var points = new List<EnvPoint>();
        var merged = new List<IRevitLine>();
        foreach (var line in lines)
        {
            var start = Join(points, line.GetEndPoint(0), distance);
            var end = Join(points, line.GetEndPoint(1), distance);
            if (!ReferenceEquals(start, end))
                merged.Add(new EnvLine(start, end));
        }
        return merged;
    }

    private static EnvPoint Join(IList<EnvPoint> points, EnvPoint point, double distance)
    {
        var near = points.FirstOrDefault(p => p.DistanceTo(point) < distance);
        if (near != null)
            return near;
        points.Add(point);
        return point;
    }
}
