/*
 * Filters triangles by testing each triangle's centre point against a spatial index of lines,
 * spreading the work over parallel tasks. The public method opens a logger step sized to the
 * triangle count. The EnvLine overload then splits the triangles with the partitioner and starts
 * one task per part. Each task builds its own index and keeps only the triangles whose centre test
 * returns true. A shared releasable source acts as a cancellation flag: workers and the merge step
 * return empty lists once it is released.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using RTree;
using Document = Autodesk.Revit.DB.Document;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class TriangleFilter : ITriangleLineClipper
{
    private readonly ISpatialIndexBuilder _spatialIndexBuilder;
    private readonly IPartitioner _partitioner;
    private readonly IReleasable _cancellationSource;
    private readonly INewLogger _envLogger;
    public TriangleFilter(ISpatialIndexBuilder spatialIndexBuilder, IPartitioner partitioner, IReleasable cancellationSource, INewLogger envLogger)
    {
        _spatialIndexBuilder = spatialIndexBuilder;
        _partitioner = partitioner;
        _cancellationSource = cancellationSource;
        _envLogger = envLogger;
    }

    public IList<ITriangle> ExcludeTrianglesInterceptedBy(Document doc, IList<ITriangle> triangles, IList<EnvLine> lines)
    {
        var envStep = _envLogger.StartNewStep(triangles.Count, null);
        try
        {
            // Because lines is an IList of EnvLine, this call binds to the partitioning overload,
            // not to the IRevitLine worker.
            return ExcludeTrianglesInterceptedBy_Primary(triangles, lines, envStep);
        }
        finally
        {
            // FinishStep sits in finally, so the step is closed when an exception is thrown too.
            _envLogger.FinishStep(envStep);
        }
    }
    /// <summary>
    /// Runs on one partition inside a task; each triangle gets its own child step under envStep.
    /// </summary>
    private IList<ITriangle> ExcludeTrianglesInterceptedBy_Primary(IList<ITriangle> triangles, IList<IRevitLine> lines, EnvStep envStep)
    {
        var createListFromRevitEnvLines = CreateListFromRevitEnvLines(lines);
        // The index is built on every call, so every task holds its own tree; 0.001 is passed to
        // BuildIndex as given.
        var tree = CreateTreeFromEnvLines(createListFromRevitEnvLines);
        var validTriangles = new List<ITriangle>();
        foreach (var triangle in triangles)
        {
            var step2 = _envLogger.StartNewStep(1, envStep);
            if (IsCancellationRequested())
            {
                return new List<ITriangle>();
            }
            // Triangles whose centre test is false are dropped, and the rest are kept in input
            // order.
            if (!CheckIfTriangleIsInterseptedBy(triangle, tree))
            {
                _envLogger.FinishStep(step2);
                continue;
            }
            _envLogger.FinishStep(step2);
            validTriangles.Add(triangle);
        }
        return validTriangles;
    }

    private RTree<IRevitLine> CreateTreeFromEnvLines(IList<EnvLine> linesByPlan)
    {
        return _spatialIndexBuilder.BuildIndex(linesByPlan, 0.001);
    }

    private IList<EnvLine> CreateListFromRevitEnvLines(IList<IRevitLine> lines)
    {
        // Keeps only EnvLine instances. The caller casts EnvLines up to IRevitLine, so no line is
        // lost on that path.
        return lines.Select(l => l).OfType<EnvLine>().ToList();
    }

    private bool CheckIfTriangleIsInterseptedBy(ITriangle triangle, RTree<IRevitLine> tree)
    {
        if (IsCancellationRequested())
        {
            return false;
        }
        // A triangle is judged by its single Center point.
        return new GeometryHelpers().IsPointInsideLines(triangle.Center, tree, 11);
    }

    private IList<ITriangle> ExcludeTrianglesInterceptedBy_Primary(IList<ITriangle> triangles, IList<EnvLine> lines, EnvStep envStep)
    {
        var buildTrianlge = _partitioner.Partition(triangles);
        var tasksLoop = new Task<IList<ITriangle>>[buildTrianlge.Count];
        for (int i = 0; i < buildTrianlge.Count; i++)
        {
            // Copies i because the lambda runs later. All iterations share the loop variable, so
            // capturing i would leave every task reading its final value, which is past the last
            // partition.
            int eaiteratorCount = i;
            // Each task gets a fresh list of the lines, so no list instance is shared between
            // tasks.
            tasksLoop[eaiteratorCount] = new Task<IList<ITriangle>>(() => ExcludeTrianglesInterceptedBy_Primary(buildTrianlge[eaiteratorCount], lines.Cast<IRevitLine>().ToList(), envStep));
            tasksLoop[eaiteratorCount].Start();
        }
        // Waits for every task; an exception from any task surfaces here as an AggregateException.
        Task.WaitAll(tasksLoop);
        // A cancelled run returns empty even if some partitions finished.
        if (IsCancellationRequested())
        {
            return new List<ITriangle>();
        }
        // Results are joined in partition order.
        return tasksLoop.SelectMany(it => it.Result).ToList();
    }

    private bool IsCancellationRequested()
    {
        return _cancellationSource.IsReleased();
    }
}
