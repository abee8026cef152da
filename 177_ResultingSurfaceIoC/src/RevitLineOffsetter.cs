/*
 * Widens or shrinks closed outlines by a distance and rebuilds them as closed line loops.
 * SubdivideGroups runs a fixed pipeline in order. Each line group becomes a point loop made from
 * its lines' start points, and the loops are offset with Clipper. Points that end up too close to
 * any original line are dropped, and loops left with fewer than three points are discarded. The
 * rest are reconnected into closed lines before the mesh line extractor turns them into the
 * result. A distance near zero skips both the offset and the filtering, so the loops reach the
 * spatial point query unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class RevitLineOffsetter : IGroupSubdivider
{
    private readonly IMeshLineExtractor meshLineExtractor;
    private readonly ISpatialPointQuery spatialPointQuery;
    private readonly ISpatialIndexBuilder spatialIndexBuilder;
    private Autodesk.Revit.DB.Document _doc;

    public RevitLineOffsetter(IMeshLineExtractor meshLineExtractor, ISpatialPointQuery spatialPointQuery, ISpatialIndexBuilder spatialIndexBuilder)
    {
        this.meshLineExtractor = meshLineExtractor;
        this.spatialPointQuery = spatialPointQuery;
        this.spatialIndexBuilder = spatialIndexBuilder;
    }

    /// <summary>
    /// The output groups do not match the input groups one to one. Clipper may merge overlapping
    /// loops or split one into several, and discarded loops vanish, so three groups in can give one
    /// or four out.
    /// </summary>
    public IList<IList<IRevitLine>> SubdivideGroups(Autodesk.Revit.DB.Document doc, IList<IList<IRevitLine>> lineGroups, double eps)
    {
        SetDocument(doc);
        IList<IList<EnvPoint>> bounds = GetPointLoops(lineGroups);
        IList<IList<EnvPoint>> copiedBounds = CopyLoops(bounds);
        IList<IList<EnvPoint>> extendedBounds = GetExtendedBoundsUsingOfset(copiedBounds, eps);
        IList<IList<EnvPoint>> filteredBounds = RemovePointsNearLines(extendedBounds, lineGroups, eps);
        IList<IList<EnvPoint>> validBounds = RemoveDegenerateLoops(filteredBounds);
        IList<IList<IRevitLine>> resultLines = GetClosedLineLoops(validBounds);
        return meshLineExtractor.ExtractMeshLines(doc, resultLines);
    }

    private IList<IList<EnvPoint>> RemoveDegenerateLoops(IList<IList<EnvPoint>> bounds)
    {
        return bounds.Where(HasEnoughPoints).ToList();
    }

    /// <summary>
    /// A loop needs three points to enclose any area; with two, the rebuild would give a line A to
    /// B and its reverse B to A.
    /// </summary>
    private bool HasEnoughPoints(IList<EnvPoint> bound)
    {
        return bound.Count > 2;
    }

    private IList<IList<EnvPoint>> RemovePointsNearLines(IList<IList<EnvPoint>> bounds, IList<IList<IRevitLine>> lineGroups, double eps)
    {
        // A near-zero distance means nothing was offset, so no point can have moved toward a line;
        // the list is copied without testing.
        if (Math.Abs(eps) < 0.00001)
        {
            return bounds.Select(x => x).ToList();
        }

        var result = new List<IList<EnvPoint>>();
        List<IRevitLine> allLines = lineGroups.SelectMany(x => x).ToList();
        // One index covers the lines of every group, so each point is tested against all outlines
        // and not only its own.
        RTree.RTree<IRevitLine> linesIndex = spatialIndexBuilder.BuildIndex(allLines, eps);
        for (int i = 0; i < bounds.Count; i++)
        {
            IList<EnvPoint> bound = bounds[i];
            IList<EnvPoint> filteredBound = RemovePointsNearLines(bound, linesIndex, eps);
            result.Add(filteredBound);
        }
        return result;
    }

    private IList<EnvPoint> RemovePointsNearLines(IList<EnvPoint> bound, RTree.RTree<IRevitLine> linesIndex, double eps)
    {
        // Keeps each point's order within the loop, so the loop is rebuilt in the order Clipper
        // gave it.
        return bound.Where(point => IsFarFromLines(point, linesIndex, eps)).ToList();
    }

    /// <summary>
    /// The box search only narrows candidates. The exact distance decides, and a point at the
    /// distance is kept: Clipper rounds the loops it takes and the points it gives to two decimals,
    /// so a widened point may lie up to about 0.015 under the distance, within the 0.02 allowed.
    /// </summary>
    private bool IsFarFromLines(EnvPoint point, RTree.RTree<IRevitLine> linesIndex, double eps)
    {
        RTree.Rectangle searchArea = spatialIndexBuilder.ComputeBounds(point, eps, false);
        return linesIndex.Intersects(searchArea).All(line => line.Distance(point) >= eps - 0.02);
    }

    private void SetDocument(Autodesk.Revit.DB.Document doc)
    {
        _doc = doc;
    }

    private IList<IList<EnvPoint>> GetExtendedBoundsUsingOfset(IList<IList<EnvPoint>> bounds, double eps)
    {
        if (Math.Abs(eps) < 0.00001)
        {
            return bounds.Select(x => x).ToList();
        }

        // Only X and Y go to Clipper, so the offset is planar and every result point gets Z = 0
        // whatever the input heights.
        PathsD solution = new PathsD(bounds.Select(x => new PathD(x.Select(y => new PointD(y.X, y.Y)).ToList())).ToList());

        IEnumerable<List<PointD>> offseted;
        if (!IsZero(eps))
        {
            // Round joins put arcs at convex corners, adding points there. A negative eps shrinks
            // the loops instead of growing them.
            offseted = Clipper.InflatePaths(solution, eps, JoinType.Round, EndType.Polygon);
        }
        else
        {
            offseted = bounds.Select(x => x.Select(y => new PointD(y.X, y.Y)).ToList());
        }

        var envPointsFromPaths = offseted.Select(x => (IList<EnvPoint>)x.Select(y => new EnvPoint(y.x, y.y, 0)).ToList()).ToList();
        return envPointsFromPaths;
    }

    private bool IsZero(double eps)
    {
        return Math.Abs(eps) < 0.00001;
    }

    private IList<IList<EnvPoint>> GetPointLoops(IList<IList<IRevitLine>> lineGroups)
    {
        return lineGroups.Select(GetPointLoop).ToList();
    }

    private IList<EnvPoint> GetPointLoop(IList<IRevitLine> lines)
    {
        // Only start points are read, so each line contributes one vertex and the loop closes back
        // to the first start.
        return lines.Select(x => x.StartPoint).ToList();
    }

    private IList<IList<EnvPoint>> CopyLoops(IList<IList<EnvPoint>> bounds)
    {
        return bounds.Select(CopyLoop).ToList();
    }

    private IList<EnvPoint> CopyLoop(IList<EnvPoint> bound)
    {
        return bound.Select(x => x).ToList();
    }

    private IList<IList<IRevitLine>> GetClosedLineLoops(IList<IList<EnvPoint>> bounds)
    {
        return bounds.Select(GetClosedLineLoop).ToList();
    }

    private IList<IRevitLine> GetClosedLineLoop(IList<EnvPoint> bound)
    {
        // The rebuilt loop uses the points the spatial query returns for this loop and the minimum
        // line length, not the loop's own points.
        List<EnvPoint> points = spatialPointQuery.FindPointsWithin(bound, GlobalTolerance.MinLineLength, false);
        var lines = new List<IRevitLine>();
        for (int i = 0; i < points.Count; i++)
        {
            int next = i == points.Count - 1 ? 0 : i + 1;
            lines.Add(new EnvLine(points[i], points[next]));
        }
        return lines;
    }
}
