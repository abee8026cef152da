using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Thins a set of cloud points by dropping the stray ones: a point stays when at least NeighborCount other
/// points lie within SearchRadius of it.
/// </summary>
internal sealed class PointThinner
{
    public int NeighborCount { get; set; }

    public double SearchRadius { get; set; }

    public List<XYZ> ThinPoints(List<XYZ> points)
    {
        // Points are binned in plan cells of the search radius, so each point is compared with the
        // points of its own and the eight cells around it only.
        var cells = points.GroupBy(CellOf).ToDictionary(g => g.Key, g => g.ToList());

        return points.Where(point =>
        {
            var (x, y) = CellOf(point);
            var neighbors = 0;
            for (var i = x - 1; i <= x + 1; i++)
                for (var j = y - 1; j <= y + 1; j++)
                    if (cells.TryGetValue((i, j), out var cell))
                        neighbors += cell.Count(other => !ReferenceEquals(other, point) && other.DistanceTo(point) <= SearchRadius);
            return neighbors >= NeighborCount;
        }).ToList();
    }

    private (long, long) CellOf(XYZ point) => ((long)System.Math.Floor(point.X / SearchRadius), (long)System.Math.Floor(point.Y / SearchRadius));
}
