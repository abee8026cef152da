using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using RTree;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Joins the lines' ends: ends closer than the tolerance become one point object, which the lines then share (the
/// line builder counts lines as joined only when they share an end object; the triangle joins its bounds so). Lines
/// whose two ends become one are dropped. The ends met so far are kept in a box index.
/// </summary>
internal sealed class LineMerger : ILineOffsetter
{
    private readonly ISpatialIndexBuilder _indexBuilder;

    public LineMerger(ISpatialIndexBuilder indexBuilder)
    {
        _indexBuilder = indexBuilder;
    }

    public IList<IRevitLine> OffsetLines(IList<IRevitLine> lines, double distance) => Merge(lines, distance);

    public IList<IRevitLine> Merge(IList<IRevitLine> lines, double tolerance)
    {
        var points = new RTree<EnvPoint>();
        var merged = new List<IRevitLine>();
        foreach (var line in lines)
        {
            var start = Join(points, line.GetEndPoint(0), tolerance);
            var end = Join(points, line.GetEndPoint(1), tolerance);
            if (!ReferenceEquals(start, end))
                merged.Add(new EnvLine(start, end));
        }
        return merged;
    }

    private EnvPoint Join(RTree<EnvPoint> points, EnvPoint point, double tolerance)
    {
        var near = points.Intersects(_indexBuilder.ComputeBounds(point, tolerance, false))
            .FirstOrDefault(p => p.DistanceTo(point) < tolerance);
        if (near != null)
            return near;
        points.Add(_indexBuilder.ComputeBounds(point, 0, false), point);
        return point;
    }
}
