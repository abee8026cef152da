/*
 * Holds a closed outline of lines and answers questions about it. The constructor copies the lines
 * and then derives the winding order and bounding box once. The R-tree used for point tests is
 * built lazily on the first ContainsPoint call and then cached. Winding order reads only each
 * line's StartPoint, so it depends on the lines being listed in outline order.
 */
using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class ResultingSurface
{
    private readonly IList<IRevitLine> _lines;
    private readonly WindingOrder _windingOrder;
    private readonly RTree.Rectangle _boundingBox;
    private RTree.RTree<IRevitLine> _tree;

    public ResultingSurface(IList<IRevitLine> lines)
    {
        _lines = PrepareLines(lines);
        _windingOrder = ComputeWindingOrder();
        _boundingBox = ComputeBoundingBox();
    }

    public IList<IRevitLine> GetLines()
    {
        return _lines;
    }

    public WindingOrder GetWindingOrder()
    {
        return _windingOrder;
    }

    public RTree.Rectangle GetBoundingBox()
    {
        return _boundingBox;
    }

    private WindingOrder ComputeWindingOrder()
    {
        var points = GetLines().Select(line => line.StartPoint).ToList();
        var sum = 0d;
        for (var ii = 0; ii < points.Count; ii++)
        {
            var nextIndex = ii == points.Count - 1 ? 0 : ii + 1;
            var current = points[ii];
            var next = points[nextIndex];
            // Sums (x2 - x1)(y2 + y1) over the edges, wrapping from the last point to the first.
            // For the square (0,0), (1,0), (1,1), (0,1), the terms are 0, 0, -2 and 0, so the sum
            // is -2 and the result is CounterClockwise.
            sum += (next.X - current.X) * (next.Y + current.Y);
        }

        // A zero sum, as for an empty or degenerate outline, gives CounterClockwise.
        return sum > 0d ? WindingOrder.Clockwise : WindingOrder.CounterClockwise;
    }

    public bool ContainsPoint(EnvPoint point)
    {
        var tree = GetTree();
        // The cached tree is built on the first call, and later calls reuse it.
        return new GeometryHelpers().IsPointInsideLines(point, tree, 10);
    }

    /// <summary>The lines, copied, so that the surface keeps its own list.</summary>
    private static IList<IRevitLine> PrepareLines(IList<IRevitLine> lines)
    {
        return lines.ToList();
    }

    /// <summary>The box of the lines' ends.</summary>
    private RTree.Rectangle ComputeBoundingBox()
    {
        // With no lines, Min on the empty list throws, so the constructor needs at least one line.
        return GetRectangle(_lines.SelectMany(l => new[] { l.GetEndPoint(0), l.GetEndPoint(1) }).ToList());
    }

    /// <summary>The R-tree of the lines, built on first use.</summary>
    private RTree.RTree<IRevitLine> GetTree()
    {
        if (_tree != null)
            return _tree;
        var tree = new RTree.RTree<IRevitLine>();
        foreach (var line in _lines)
            tree.Add(GetRectangle(new[] { line.GetEndPoint(0), line.GetEndPoint(1) }), line);
        return _tree = tree;
    }

    private static RTree.Rectangle GetRectangle(IList<EnvPoint> points)
    {
        // Coordinates are narrowed to float for the R-tree, and Z bounds are taken as well as X
        // and Y.
        return new RTree.Rectangle((float)points.Min(p => p.X), (float)points.Min(p => p.Y), (float)points.Max(p => p.X),
            (float)points.Max(p => p.Y), (float)points.Min(p => p.Z), (float)points.Max(p => p.Z));
    }
}
