using System;
using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using RTree;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The line forms of the helpers that ChainLines, IsPointVisible and IsPointInRegion call (their curve forms stand
/// beside them in GeometryHelpers.cs).
/// </summary>
internal sealed partial class GeometryHelpers
{
    /// <summary>
    /// The line that goes on from the chain: first at the chain's end, then at its start, each line of the set within
    /// 0.003 of that point, turned so that it runs on in the chain's direction; null when none touches.
    /// </summary>
    private OrientedLine FindNextLine(IList<IRevitLine> chain, RTree<IRevitLine> tree, HashSet<IRevitLine> set)
    {
        foreach (var place in new[] { Place.End, Place.Start })
        {
            var point = place == Place.End ? chain.Last().GetEndPoint(1) : chain.First().GetEndPoint(0);
            var near = tree.Intersects(SetRect(new List<EnvPoint> { point }, 0.003)).Where(set.Contains).ToList();
            foreach (var direction in new[] { Direction.Straight, Direction.Reversed })
            {
                var found = near.FirstOrDefault(line => line.GetEndPoint(ToInt(place, direction)).DistanceTo(point) < 0.003);
                if (found != null)
                    return new OrientedLine(found, direction, place);
            }
        }
        return null;
    }

    /// <summary>
    /// Twice the diagonal of the polygon's plan box, each side one unit longer (the same length as the tree form).
    /// </summary>
    private double GetMaxLength(IList<IRevitLine> polygon)
    {
        var points = polygon.SelectMany(line => line.Tessellate()).ToList();
        double width = points.Max(p => p.X) - points.Min(p => p.X) + 1d;
        double height = points.Max(p => p.Y) - points.Min(p => p.Y) + 1d;
        return 2 * Math.Sqrt(width * width + height * height);
    }

    /// <summary>Whether the point lies on one of the tree's lines (within the global tolerance).</summary>
    private bool IsPointOnLines(EnvPoint point, RTree<IRevitLine> tree)
    {
        return tree.Intersects(SetRect(new List<EnvPoint> { point }, GlobalTolerance.Value))
            .Any(line => line.Distance(point) < GlobalTolerance.Value);
    }
}
