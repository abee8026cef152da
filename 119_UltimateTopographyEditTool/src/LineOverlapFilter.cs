/*
 * Keeps only those boundary lines that repeat one of the given lines. An R-tree of the lines finds
 * candidates near each boundary line, and an exact endpoint check then decides.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class LineOverlapFilter : ILineMerger
{
    private readonly ISpatialIndexer spatialIndexer;

    public LineOverlapFilter(ISpatialIndexer indexer)
    {
        spatialIndexer = indexer;
    }

    public IList<Line> MergeLines(IList<Line> lines, IList<Line> boundaryLines)
    {
        RTree.RTree<Curve> tree = spatialIndexer.BuildCurveTree2(lines.Cast<Curve>().ToList(), 0.001);

        return boundaryLines.Where(n => IsNative(n, tree)).ToList();
    }

    private bool IsNative(Line line, RTree.RTree<Curve> tree) =>
        tree.Intersects(spatialIndexer.CreateBounds(line, null)).Any(curve => curve is Line other && IsNative(line, other));

    /// <summary>
    /// Endpoints are compared in order, start with start and end with end, within 1e-5. A boundary
    /// line from A to B therefore doesn't match a line from B to A.
    /// </summary>
    private bool IsNative(Line line, Line other) =>
        IsNative(line.GetEndPoint(0), other.GetEndPoint(0)) && IsNative(line.GetEndPoint(1), other.GetEndPoint(1));

    private bool IsNative(XYZ point, XYZ other) => point.DistanceTo(other) < 1e-5;
}
