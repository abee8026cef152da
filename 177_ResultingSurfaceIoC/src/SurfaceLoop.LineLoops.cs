/*
 * Turns a set of lines into cleaned closed loops and answers questions about them. The constructor
 * chains the lines into loops and thins each loop: near points are merged, collinear points
 * dropped and short edges skipped. Only loops whose area exceeds 0.0001 are kept. It also records
 * the start points, bounds and an R-tree of the raw lines, plus a face counter value. All of these
 * are computed once; ToTessellatedFace and Offset build new objects from the loops, while
 * ExtendPoints splits the raw lines list in place without refreshing them.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Linq;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using RTree;
using Rectangle = RTree.Rectangle;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class SurfaceLoop
{
    /// <summary>
    /// Held by reference, so when ExtendPoints rewrites this list in place, the caller's list
    /// changes too.
    /// </summary>
    private readonly IList<IRevitLine> lines;
    private readonly Document document;
    private readonly RTree<IRevitLine> tree;
    private readonly ISpatialIndexBuilder entitiesHelper;
    private readonly LineSplitter polylineUtils;
    /// <summary>
    /// True when at least one loop survived simplification and the area filter; IsClosed returns
    /// it.
    /// </summary>
    private readonly bool error;
    private readonly IList<IList<IRevitLine>> roomPolylines;
    /// <summary>
    /// Face counter value taken once at construction; GetMaterialId returns it.
    /// </summary>
    private readonly uint neighborsThreshold;
    private readonly IList<EnvPoint> points;
    private readonly Rectangle box;

    /// <summary>
    /// A face of the lines: they are chained into closed loops (near points joined, straight runs made one line,
    /// loops of no area dropped) and indexed; each face takes the next face id.
    /// </summary>
    public SurfaceLoop(Document document, IList<IRevitLine> lines)
    {
        this.document = document;
        this.lines = lines;
        // Must be set before GetEntityPointer and GetTreePortions below, which use it.
        entitiesHelper = new SpatialIndexBuilder();
        polylineUtils = new LineSplitter3(entitiesHelper, new PointProximityIndex());
        // Lines that are not already EnvLine are rebuilt from their end points, so the simplifier
        // sees only EnvLine.
        roomPolylines = DataSimplifierBlackBox(lines.Select(l => l as EnvLine ?? new EnvLine(l.StartPoint, l.EndPoint)).ToList());
        error = roomPolylines.Any();
        // Vertices, bounds and tree come from the raw lines, not from the simplified loops.
        points = GetPointPointers();
        box = GetEntityPointer();
        tree = GetTreePortions();
        neighborsThreshold = DependencyContainer.GetCounter().GetCounter(CounterType.Face);
    }

    /// <summary>A face of the lines, of no document.</summary>
    public SurfaceLoop(IList<IRevitLine> lines) : this(null, lines)
    {
    }

    #region Get methods

    public IList<IRevitLine> GetLines()
    {
        return lines;
    }

    public bool IsClosed()
    {
        return error;
    }

    public IList<IList<IRevitLine>> GetLoops()
    {
        return roomPolylines;
    }

    public uint GetMaterialId()
    {
        return neighborsThreshold;
    }

    public IList<EnvPoint> GetVertices()
    {
        return points;
    }

    public Rectangle GetBounds()
    {
        return box;
    }

    #endregion

    #region Bounds and index

    private Rectangle GetEntityPointer()
    {
        return entitiesHelper.ComputeBounds(GetLines(), 1e-3, false);
    }

    private IList<EnvPoint> GetPointPointers()
    {
        return GetLines()
            .Select(p => p.StartPoint).ToList();
    }

    private RTree<IRevitLine> GetTreePortions()
    {
        return entitiesHelper.BuildIndex(lines, 1e-3);
    }

    private IList<IRevitLine> GetEquidistantLinesCollection()
    {
        return GetLoops().SelectMany(p => p).ToList();
    }

    #endregion

    #region Data simplification

    private IList<IList<IRevitLine>> DataSimplifierBlackBox(IList<EnvLine> x)
    {
        var cast = x.Cast<IRevitLine>().ToList();
        // Each chained loop is simplified, then loops that are empty or have an area of 0.0001 or
        // less are dropped; a loop whose points all lie on one line has area 0 and goes.
        var result = new GeometryHelpers().ChainLines(cast).ToList().Select(DataSimplifier).Where(HasNonZeroLength).ToList();

        return result;
    }

    private IList<IRevitLine> DataSimplifier(IList<IRevitLine> x)
    {
        // A loop is read as the start points of its lines in order, so its lines must run head to
        // tail.
        var converted = GetEnvPoints(x);
        var validated = GetValidPoints(converted);
        var removed = FilterPoints(validated);
        var reoriented = OrientLines(removed);
        return reoriented;
    }

    private IList<IRevitLine> OrientLines(IList<EnvPoint> x)
    {
        var result = new List<IRevitLine>();
        for (var i = 0; i < x.Count; i++)
        {
            var nextIndex = i == x.Count - 1 ? 0 : i + 1;
            var from = x[i];
            var to = x[nextIndex];
            // The last point connects back to the first, and pairs closer than MinLineLength give
            // no line.
            if (to.DistanceTo(from) >= GlobalTolerance.MinLineLength)
                result.Add(new EnvLine(from, to));
        }

        return result;
    }


    private IList<EnvPoint> FilterPoints(IList<EnvPoint> x)
    {
        // Indexes are collected first and removed afterwards, so each point is judged against its
        // original neighbours, not a partly thinned list.
        var filteredPoints = new List<int>();
        for (var i = 0; i < x.Count; ++i)
        {
            var actualPoint = x[i];
            var previousIndex = i == 0 ? x.Count - 1 : i - 1;
            var beforePoint = x[previousIndex];
            var nextIndex = i == x.Count - 1 ? 0 : i + 1;
            var afterPoint = x[nextIndex];
            var n1 = (actualPoint - beforePoint).Normalize();
            var n2 = (afterPoint - actualPoint).Normalize();
            // For (0,0),(1,0),(2,0),(2,1), the point (1,0) has incoming and outgoing direction
            // (1,0) and is dropped, while the corner (2,0) stays.
            var n2equalsn1 = n1.IsAlmostEqualTo(n2);
            if (n2equalsn1) filteredPoints.Add(i);
        }

        var result = x.Where((p, i) => !filteredPoints.Contains(i)).ToList();
        return result;
    }


    private IList<EnvPoint> GetValidPoints(IList<EnvPoint> x)
    {
        // Keeps the first point, then skips every point closer than MinLineLength to the last kept
        // one.
        var result = new List<EnvPoint> { x.First() };
        for (var i = 1; i < x.Count; ++i)
        {
            var lastPoint = result.Last();
            // GetNextPoint moves i to the index of the point it returns, and the loop's ++i then
            // starts after it; null means all remaining points were too close.
            var nextPoint = GetNextPoint(x, ref i, lastPoint);
            if (nextPoint == null)
                break;
            result.Add(nextPoint);
        }

        // The last point is dropped when it nearly coincides with the first, since the loop closes
        // back to the first point anyway.
        if (result.Last().DistanceTo(result.First()) < GlobalTolerance.MinLineLength)
            result = result.GetRange(0, result.Count - 1);
        return result;
    }

    private EnvPoint GetNextPoint(IList<EnvPoint> x, ref int index, EnvPoint lastPoint)
    {
        // The index is left at the found point, or at x.Count when none is far enough.
        for (; index < x.Count; ++index)
        {
            var nextPoint = x[index];
            if (lastPoint.DistanceTo(nextPoint) >= GlobalTolerance.MinLineLength)
                return nextPoint;
        }

        return null;
    }

    private IList<EnvPoint> GetEnvPoints(IList<IRevitLine> x)
    {
        return x.Select(p => p.StartPoint).ToList();
    }

    #endregion

    #region Face

    public TessellatedFace ToTessellatedFace()
    {
        try
        {
            // Each loop becomes one outline of start points converted to XYZ, with no material
            // element.
            return new TessellatedFace(GetLoops()
                .Select(p => p.Select(pp => pp.StartPoint.ToXYZ()).ToList()).Cast<IList<XYZ>>().ToList(),
                ElementId.InvalidElementId);
        }
        catch
        {
            // Any failure while building the face yields null instead of an exception.
            return null;
        }
    }

    #endregion

    #region Offset and area

    public bool IsSingleTriangle()
    {
        return GetLoops().Count == 1 && GetLoops().First().Count == 3;
    }

    public SurfaceLoop Offset(double v)
    {
        var offsetLines = ExtendLines(GetLoops(), v);
        // The shifted lines are flattened into a new SurfaceLoop, which chains and simplifies them
        // again and takes its own counter value.
        return new SurfaceLoop(document, offsetLines.SelectMany(loop => loop).ToList());
    }

    private IList<IList<IRevitLine>> ExtendLines(IList<IList<IRevitLine>> roomPolylines, double offset)
    {
        return roomPolylines
            .Select(p => ExtendLine(p, offset))
            .ToList();
    }

    private IList<IRevitLine> ExtendLine(IList<IRevitLine> lines, double offset)
    {
        // Uses each line's end point moved along Z only; with offset 2.5, a point at z 0 goes to z
        // 2.5.
        var points = lines.Select(p => p.EndPoint).ToList().Select(p => p + new EnvPoint(0, 0, offset)).ToList();
        var newLines = new List<IRevitLine>();
        for (var i = 0; i < points.Count; ++i)
        {
            var nextIndex = i == points.Count - 1 ? 0 : i + 1;
            var start = points[i];
            var end = points[nextIndex];
            var line = new EnvLine(start, end);
            newLines.Add(line);
        }

        return newLines;
    }

    public IList<IRevitLine> GetAreaLines()
    {
        // Repeats the area filter the constructor already applied to the loops.
        return GetLoops()
            .Where(HasNonZeroLength)
            .SelectMany(p => p).ToList();
    }

    private bool HasNonZeroLength(IList<IRevitLine> x)
    {
        if (!x.Any())
            return false;
        var area = GetArea(x);

        return area > 0.0001;
    }

    private double GetArea(IList<IRevitLine> x)
    {
        var polylinePoints = x.Select(p => p.StartPoint).ToList();
        polylinePoints.Add(polylinePoints[0]);
        // Shoelace formula over X and Y, with the first point appended to close the ring; for the
        // unit square (0,0),(1,0),(1,1),(0,1) the terms are 0,1,1,0, giving 2/2 = 1.
        var area = polylinePoints.Take(polylinePoints.Count - 1).Select((p, i) => p.X * polylinePoints[i + 1].Y - polylinePoints[i + 1].X * p.Y).Sum();
        // Taking the absolute value gives the same area for either winding.
        return Math.Abs(area / 2);
    }

    #endregion

    #region Splitting

    public void ExtendPoints(IList<EnvPoint> points, double tolerance)
    {
        // Each point is grouped under the nearest line within tolerance, and points with no line
        // nearby are discarded.
        var groups = points
            .GroupBy(p => FindLine(p, tolerance))
            .Where(g => g.Key != null)
            .ToList();
        foreach (var group in groups)
        {
            var line = group.Key;
            // The line is split at all of its group's points in one call, with 1e-10 passed as a
            // further tolerance.
            var splitLines = polylineUtils.SplitLine(line, group.ToList(), tolerance, 1e-10);
            ReplaceLine(line, splitLines);
        }
    }

    private void ReplaceLine(IRevitLine line, IList<IRevitLine> newLines)
    {
        // The split pieces take the original line's position, keeping list order, while the tree
        // still holds the line objects from construction.
        var index = lines.IndexOf(line);
        lines.RemoveAt(index);
        for (var i = 0; i < newLines.Count; ++i)
            lines.Insert(index + i, newLines[i]);
    }

    private IRevitLine FindLine(EnvPoint point, double tolerance)
    {
        var searchBox = entitiesHelper.ComputeBounds(point, tolerance, false);
        // Lines whose index boxes touch the search box are ordered by distance to the point, and
        // the nearest is returned, or null if there is none.
        return tree.Intersects(searchBox).ToList()
            .OrderBy(p => p.Distance(point))
            .FirstOrDefault();
    }

    #endregion
}
