/*
 * Decides whether a set of SurfaceTriangle2 regions fits a triangle. Matches runs three checks in
 * turn and stops at the first failure: the total area, the coverage of the triangle's intersection
 * lines by region boundaries, and the absence of crossings between regions. Both R-tree lookups
 * use bounds from the injected index builder to narrow the candidates before the exact tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class TriangleValidator : IClauseMatcher
{
    private readonly ISpatialIndexBuilder _indexBuilder;

    public TriangleValidator(ISpatialIndexBuilder indexBuilder)
    {
        _indexBuilder = indexBuilder;
    }

    public bool Matches(ITriangle triangle, IList<SurfaceTriangle2> regions)
    {
        if (!HasMatchingArea(triangle, regions))
        {
            return false;
        }
        if (!CoversIntersectionLines(triangle, regions))
        {
            return false;
        }
        return HasNoOverlaps(regions);
    }

    private bool CoversIntersectionLines(ITriangle triangle, IList<SurfaceTriangle2> regions)
    {
        var boundaryLines = regions.SelectMany(x => x.GetBoundaryLines()).ToHashSet();
        var lineTree = BuildLineIndex(boundaryLines);
        foreach (var intersectionLine in triangle.FinItersectionLines)
        {
            // The bounds are padded by 0.001 so that a line near a stored boundary still finds it,
            // and AreSame then confirms the match within 1e-05. A single intersection line with no
            // matching boundary fails the whole check.
            var bounds = _indexBuilder.ComputeBounds(intersectionLine, 0.001, false);
            if (!lineTree.Intersects(bounds).ToList().Any(x => x.AreSame(intersectionLine, 1e-05)))
            {
                return false;
            }
        }
        return true;
    }

    private RTree.RTree<IRevitLine> BuildLineIndex(HashSet<IRevitLine> lines)
    {
        var tree = new RTree.RTree<IRevitLine>();
        foreach (var line in lines)
        {
            var bounds = _indexBuilder.ComputeBounds(line, 0.001, false);
            tree.Add(bounds, line);
        }
        return tree;
    }

    private bool HasMatchingArea(ITriangle triangle, IList<SurfaceTriangle2> regions)
    {
        var triangleArea = triangle.Area;
        var regionsArea = regions.Sum(x => x.GetArea());
        var difference = Math.Abs(triangleArea - regionsArea);
        // The relative difference in percent must stay below 0.5. For a triangle of area 100,
        // regions that sum to 99.6 pass (0.4%) and regions that sum to 99.4 fail (0.6%).
        return 100d * difference / triangleArea < 0.5;
    }

    private bool HasNoOverlaps(IList<SurfaceTriangle2> regions)
    {
        var regionTree = BuildRegionIndex(regions);
        foreach (var region in regions)
        {
            // A region is compared only with other regions whose bounds meet its own. Excluding
            // the region itself keeps its own edges from counting as crossings.
            if (regionTree.Intersects(region.GetBounds()).Where(x => x != region).ToList().Any(x => Crosses(region, x)))
            {
                return false;
            }
        }
        return true;
    }

    private bool Crosses(SurfaceTriangle2 region, SurfaceTriangle2 other)
    {
        return region.GetBoundaryLines().Any(line => other.GetBoundaryLines().Any(otherLine => IsProperCrossing(line, otherLine)));
    }

    private RTree.RTree<SurfaceTriangle2> BuildRegionIndex(IList<SurfaceTriangle2> regions)
    {
        var tree = new RTree.RTree<SurfaceTriangle2>();
        foreach (var region in regions)
        {
            tree.Add(region.GetBounds(), region);
        }
        return tree;
    }

    /// <summary>
    /// Lines that touch at a shared endpoint never cross. Otherwise an intersection counts unless
    /// it lies within 1e-10 of an endpoint of both lines. So a T-junction, where one line ends on
    /// the interior of the other, is a crossing.
    /// </summary>
    private bool IsProperCrossing(IRevitLine line, IRevitLine other)
    {
        if (SharesEndpoint(line, other))
        {
            return false;
        }
        var intersection = line.Intersect(other);
        if (intersection == null)
        {
            return false;
        }
        return !IsEndpoint(line, intersection) || !IsEndpoint(other, intersection);
    }

    private bool SharesEndpoint(IRevitLine line, IRevitLine other)
    {
        // The endpoints are compared with Contains, which relies on EnvPoint equality.
        var linePoints = Enumerable.Range(0, 2).Select(line.GetEndPoint).ToList();
        var otherPoints = Enumerable.Range(0, 2).Select(other.GetEndPoint).ToList();
        return linePoints.Any(x => otherPoints.Contains(x));
    }

    private bool IsEndpoint(IRevitLine line, EnvPoint point)
    {
        return point.DistanceTo(line.StartPoint) < 1e-10 || point.DistanceTo(line.EndPoint) < 1e-10;
    }
}
