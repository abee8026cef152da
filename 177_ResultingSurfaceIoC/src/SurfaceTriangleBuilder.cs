/*
 * Rebuilds the triangles that have endpoints of other edges lying inside one of their edges.
 * OffsetTriangles takes edge/triangle pairs from the line source and indexes all edge endpoints
 * and edges in R-trees. For each edge it keeps the endpoints that pass a chain of filters, giving
 * a map from triangle to edge to points. The map is split into partitions, and each partition is
 * rebuilt on its own task. The rebuilt triangles then replace their originals in the returned
 * list. The document is stored in a field before the tasks start, because the tasks read it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class SurfaceTriangleBuilder : ITriangleOffsetter
{
    #region Поля

    private readonly ILineSource _fieldLineSource;
    private readonly ISpatialIndexBuilder _fieldSpatialIndexBuilder;
    private readonly IPartitioner _fieldPartitioner;

    /// <summary>
    /// Set on each OffsetTriangles call and read from the worker tasks through
    /// ConnectLinesToTrianglesFunc.
    /// </summary>
    private Document _fieldDocument;

    #endregion

    #region КОНСТРУКТОР

    public SurfaceTriangleBuilder(
        ILineSource lineSource,
        ISpatialIndexBuilder spatialIndexBuilder,
        IPartitioner partitioner
    )
    {
        this._fieldLineSource = lineSource;
        this._fieldSpatialIndexBuilder = spatialIndexBuilder;
        this._fieldPartitioner = partitioner;
    }
    #endregion

    #region Публичные методы

    public IList<ITriangle> OffsetTriangles(Document document, IList<ITriangle> triangles, double delta)
    {
        this._fieldDocument = document;

        // delta is used twice: as the half-size of the search box around a point in
        // GetNearestLine, and as the direction tolerance passed to EqualDirection.
        var arrowCap = this.GetTrianglesWithBorderLines(triangles, delta);

        // Tasks start here, and ConnectLinesToTriangles blocks on their Result, so this call
        // returns only after every partition is done.
        var result = this.ConnectLinesToTriangles(triangles, this.StartConnectTasks(arrowCap));

        return result;
    }

    #endregion

    #region Приватные методы

    private Dictionary<ITriangle, Dictionary<IRevitLine, List<EnvPoint>>>
        GetTrianglesWithBorderLines(IList<ITriangle> triangles, double delta)
    {
        Dictionary<ITriangle, Dictionary<IRevitLine, List<EnvPoint>>> result;

        var triangleBorderLines = this.GetTriangleLines(triangles);

        // A HashSet, so an endpoint shared by several edges is indexed once, provided EnvPoint
        // equality treats the two as equal.
        var borderLinesEndPoints
            = this.GetUniqueEndPoints(triangleBorderLines);

        var borderLinesEndPointTree
            = this.GetUniqueEndPoints(borderLinesEndPoints);

        var lineTrianglesTree
            = this.GetRTreeForList(triangleBorderLines);

        result = new Dictionary<ITriangle, Dictionary<IRevitLine, List<EnvPoint>>>();

        foreach (var (item1, item2) in triangleBorderLines)
        {

            var connectedPoint
                = this.GetIntersectedPoints((item1, item2), borderLinesEndPointTree,
                    delta, lineTrianglesTree);

            // Edges without qualifying points are skipped, so the map never holds empty point
            // lists, and a triangle with no such edge is absent from it.
            if (!connectedPoint.Any())
            {
                continue;
            }

            // Nested entries are created on first use. If the same edge/triangle pair occurs
            // twice, its points are appended to the same list.
            if (!result.ContainsKey(item2)) { result.Add(item2, new Dictionary<IRevitLine, List<EnvPoint>>()); }

            if (!result[item2].ContainsKey(item1)) { result[item2].Add(item1, new List<EnvPoint>()); }

            result[item2][item1].AddRange(connectedPoint);

        }

        return result;

    }


    /// <summary>
    /// Only the lines are indexed, and the owning triangle is dropped. GetNearestLine therefore
    /// returns a line alone.
    /// </summary>
    private RTree.RTree<IRevitLine> GetRTreeForList(IList<(IRevitLine, ITriangle)> triangleExterior)
    {
        return this._fieldSpatialIndexBuilder
            .BuildIndex(triangleExterior.Select(x => x.Item1).ToList(), 0.001);
    }

    private IList<(IRevitLine, ITriangle)> GetTriangleLines(IList<ITriangle> triangles)
    {
        return this._fieldLineSource.GetEdgeTrianglePairs(triangles);
    }

    private HashSet<EnvPoint> GetUniqueEndPoints(
        IList<(IRevitLine, ITriangle)> needLineTriangles)
    {
        return needLineTriangles
            .Select(x => x.Item1)
            .SelectMany(x => new[] { x.GetEndPoint(0), x.GetEndPoint(1) })
            .ToHashSet();
    }

    private RTree.RTree<EnvPoint> GetUniqueEndPoints(
        HashSet<EnvPoint> endPoints)
    {
        var result = new RTree.RTree<EnvPoint>();

        foreach (var envPoint in endPoints)
        {
            var rect = this._fieldSpatialIndexBuilder.ComputeBounds(envPoint, 0.001, false);

            result.Add(rect, envPoint);
        }

        return result;
    }

    /// <summary>
    /// The triangles with lines on their borders rebuilt along those lines, one task per partition, each with its
    /// own triangle builder from the container.
    /// </summary>
    private Task<IList<(ITriangle, IList<ITriangle>)>>[] StartConnectTasks(
        Dictionary<ITriangle, Dictionary<IRevitLine, List<EnvPoint>>> trianglesWithLines)
    {
        // ToArray forces the lazy Select to run, so every task is started before this method
        // returns rather than when the array is enumerated.
        return this._fieldPartitioner.Partition(trianglesWithLines.ToList())
            .Select(part => Task.Run<IList<(ITriangle, IList<ITriangle>)>>(() =>
            {
                ITriangleBuilder builder = DependencyContainer.GetTriangleBuilder();
                return part.Select(pair => this.ConnectLinesToTrianglesFunc(pair, builder)).ToList();
            }))
            .ToArray();
    }

    private IList<ITriangle> ConnectLinesToTriangles(
        IList<ITriangle> triangles,
        Task<IList<(ITriangle, IList<ITriangle>)>>[] tasks)
    {
        var uniqueTriangles = triangles.ToHashSet();

        var filteredTriangles
            = tasks
                .SelectMany(x => x.Result)
                .ToList();

        // Each rebuilt triangle is removed even if the builder returned an empty list, in which
        // case that triangle is dropped from the output.
        foreach ((ITriangle, IList<ITriangle>) tuple in filteredTriangles)
        {
            uniqueTriangles.Remove(tuple.Item1);
        }

        var filteredTrianglesConnected
            = filteredTriangles
            .SelectMany(x => x.Item2)
            .ToList();

        // Untouched triangles come first, in HashSet enumeration order, followed by the rebuilt
        // ones in task and partition order.
        var resultTriangles = uniqueTriangles.ToList();

        resultTriangles.AddRange(filteredTrianglesConnected);

        return resultTriangles;
    }

    private (ITriangle, IList<ITriangle>)
        ConnectLinesToTrianglesFunc(
            KeyValuePair<ITriangle, Dictionary<IRevitLine, List<EnvPoint>>> arg, ITriangleBuilder triangleBuilder)
    {
        var tempResultResult
            = triangleBuilder
                .BuildTriangles(this._fieldDocument, arg);


        return (arg.Key, tempResultResult);
    }

    private IList<EnvPoint> GetIntersectedPoints(
        (IRevitLine, ITriangle) needTuple,
        RTree.RTree<EnvPoint> pointTree, double delta, RTree.RTree<IRevitLine> tree)
    {
        var lineRect = this._fieldSpatialIndexBuilder.ComputeBounds(needTuple.Item1, 0.001, false);

        var intersectedPoints = pointTree.Intersects(lineRect).ToList();

        // A point is kept only if it passes every filter in order. First, it projects onto the
        // edge's interior. Second, some edge has an endpoint near it. Third, that nearest edge is
        // a different edge. Fourth, the nearest edge is not parallel within delta. Fifth, the
        // point passes the distance check against the triangle's other borders. GetNearestLine
        // runs the tree query again in each of the three filters that use it.
        return intersectedPoints
            .Where(x => this.IsPointBorder(needTuple.Item1, x))
            .Where(x => this.GetNearestLine(x, tree, delta) != null)
            .Where(x => this.GetNearestLine(x, tree, delta) != needTuple.Item1)
            .Where(x => needTuple.Item1.EqualDirection(this.GetNearestLine(x, tree, delta), delta) is false)
            .Where(x => this.HasIntersectedPointBetweenLines(x, needTuple))
            .ToList();
    }

    private IRevitLine GetNearestLine(EnvPoint intersectedPoint, RTree.RTree<IRevitLine> lineTrianglesTree, double delta)
    {
        var pointRect = this._fieldSpatialIndexBuilder.ComputeBounds(intersectedPoint, delta, false);

        // Candidates are edges with an endpoint within MinLineLength of the point. They are ranked
        // by StartPoint distance, not by distance to the whole line.
        return lineTrianglesTree.Intersects(pointRect)
            .Where(x => this.IsLineIntersectedWithPoint(x, intersectedPoint))
            .OrderBy(x => x.StartPoint.DistanceTo(intersectedPoint))
            .FirstOrDefault();
    }

    private bool IsLineIntersectedWithPoint(IRevitLine line, EnvPoint envPoint)
    {
        return Enumerable.Range(0, 2).Select(line.GetEndPoint).Any(x => x.DistanceTo(envPoint) < GlobalTolerance.MinLineLength);
    }

    private bool HasIntersectedPointBetweenLines(
        EnvPoint envPoint, (IRevitLine, ITriangle) needTuple)
    {
        // Except also drops duplicates among the remaining borders.
        var otherLines = needTuple.Item2.Borders.Except(new List<IRevitLine> { needTuple.Item1 }).ToList();

        var distLine = needTuple.Item1.Distance(envPoint);

        // Distances count as equal when they differ by less than MinLineLength. A triangle with no
        // other borders always passes.
        return otherLines.All(otherLine => System.Math.Abs(otherLine.Distance(envPoint) - distLine) < GlobalTolerance.MinLineLength);
    }

    private bool IsPointBorder(
        IRevitLine line, EnvPoint envPoint)
    {
        // For an edge from (0,0) to (10,0), the point (5,1) projects to (5,0), 5 from each end,
        // and passes. The point (0,2) projects to (0,0) and fails.
        var projectionPoint = line.Project(envPoint).Item1;

        return (line.StartPoint.DistanceTo(projectionPoint) > GlobalTolerance.MinLineLength) &&
               (line.EndPoint.DistanceTo(projectionPoint) > GlobalTolerance.MinLineLength);

    }

    #endregion
}
