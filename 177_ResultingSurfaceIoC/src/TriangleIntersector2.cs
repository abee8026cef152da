/*
 * Cuts the triangles of a surface along the lines where they cross adjacent triangles, overlapping
 * triangles or vertical borders, then triangulates them again. Each public Refine indexes one set
 * of triangles or borders in an R-tree. It then splits the other set into the partitioner's groups
 * and runs one Task per group, waiting for all tasks before the next stage. The triangle passes
 * keep a fixed order: create each triangle's already-intersected dictionary, add crossing lines to
 * both triangles of every adjacent pair, dispose the dictionaries, then run constrained
 * triangulation on each triangle. Progress is reported through nested logger steps, and the
 * releasable is polled so a released run stops early.
 */
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class TriangleIntersector2 : ITriangleRefiner2
{
    /// <summary>
    /// Builds the R-tree that the triangle passes query for candidate neighbours.
    /// </summary>
    private readonly ISpatialIndexBuilder _spatialIndexBuilder;
    /// <summary>
    /// Splits the work into groups, and each group gets its own Task, so the number of groups sets
    /// how many tasks run at once.
    /// </summary>
    private readonly IPartitioner _partitioner;
    /// <summary>
    /// Polled through IsCanceledTask, and once it reports released the loops stop early.
    /// </summary>
    private readonly IReleasable _releasable;
    /// <summary>
    /// Decides which R-tree candidates are tested at all, and a pair it rejects never gets crossing
    /// lines.
    /// </summary>
    private readonly ITriangleAdjacency _triangleAdjacency;
    private readonly INewLogger _newLogger;
    /// <summary>
    /// Set at the start of each Refine call and kept on the instance, so it holds the document of
    /// the latest call.
    /// </summary>
    private Document _doc;

    public TriangleIntersector2(ISpatialIndexBuilder spatialIndexBuilder, IPartitioner partitioner, IReleasable releasable, ITriangleAdjacency triangleAdjacency, INewLogger newLogger)
    {
        _spatialIndexBuilder = spatialIndexBuilder;
        _partitioner = partitioner;
        _releasable = releasable;
        _triangleAdjacency = triangleAdjacency;
        _newLogger = newLogger;
    }

    /// <summary>
    /// Inits the dictionaries and builds the tree inside a one-unit sub-step of a three-unit step,
    /// then intersects every triangle and triangulates it again in Accurate mode. The finally block
    /// closes the outer step even when a pass throws.
    /// </summary>
    public IList<ITriangle> Refine(Document doc, IList<ITriangle> triangles)
    {
        Init(doc);

        var step = this._newLogger.StartNewStep(3);

        try
        {
            var tempStep = this._newLogger.StartNewStep(1);
            InitDictionaries(triangles);
            var triangleRTree = GetTriangleRTree(triangles);
            this._newLogger.FinishStep(tempStep);
            return Intersect(triangles, triangleRTree);
        }
        finally
        {
            this._newLogger.FinishStep(step);
        }
    }

    /// <summary>
    /// When isFinal is true, only ExistingCut and ExistingFill triangles are intersected and
    /// triangulated again, in Merging mode, and the rest are not in the result. The tree still
    /// holds every triangle, so selected triangles are also cut by unselected neighbours.
    /// </summary>
    public IList<ITriangle> Refine(Document doc, IList<ITriangle> triangles, bool isFinal)
    {
        Init(doc);

        var step = this._newLogger.StartNewStep(2);

        try
        {
            InitDictionaries(triangles);
            var triangleRTree = GetTriangleRTree(triangles);

            // With isFinal false this is the same list object that was passed in.
            IList<ITriangle> intersectedTriangles = Select(triangles, isFinal);

            return Intersect(intersectedTriangles, triangleRTree, isFinal);
        }
        finally
        {
            this._newLogger.FinishStep(step);
        }
    }

    private IList<ITriangle> Intersect(IList<ITriangle> triangles, RTree<ITriangle> triangleRTree, bool final)
    {
        var trianglesGroupedByI = GroupByI(triangles);
        var groupCount = trianglesGroupedByI.Count;
        var tasks = new Task[groupCount];

        var step = this._newLogger.StartNewStep(triangles.Count);
        for (var i = 0; i < tasks.Length; i++)
        {
            // Copying the group and the step into loop-body locals gives each lambda its own
            // values, because a lambda capturing i would read the shared loop variable after it
            // has moved on.
            var temp = trianglesGroupedByI[i];
            var currentStep = step;
            tasks[i] = new Task(() => Intersect(temp, triangleRTree, currentStep));
            tasks[i].Start();
        }

        // Every group must finish before dictionaries are disposed or triangulation starts, since
        // a task of one group can add lines to a triangle of another group.
        Task.WaitAll(tasks);
        this._newLogger.FinishStep(step);

        DisposeDictionaries(triangles);

        step = this._newLogger.StartNewStep(triangles.Count);
        var trianglesWithFinalNewTriangles = new Task<IList<ITriangle>>[groupCount];
        for (var i = 0; i < trianglesWithFinalNewTriangles.Length; i++)
        {
            var temp = trianglesGroupedByI[i];
            var currentStep = step;
            // The connect pass gets the whole triangle list as well as its own group.
            trianglesWithFinalNewTriangles[i] = new Task<IList<ITriangle>>(() => ConnectTriangles(temp, triangles, currentStep, final));
            trianglesWithFinalNewTriangles[i].Start();
        }

        Task.WaitAll(trianglesWithFinalNewTriangles);
        this._newLogger.FinishStep(step);

        // Result does not block here because WaitAll has returned, and a faulted task would
        // already have thrown an AggregateException from WaitAll.
        var newTriangles = trianglesWithFinalNewTriangles.SelectMany(t => t.Result).ToList();

        // Cancellation is checked only after both passes, so a released run discards any partial
        // triangles and yields an empty list.
        if (IsCanceledTask())
            return new List<ITriangle>();
        return newTriangles;
    }

    /// <summary>
    /// Runs the same two passes on the calling thread over the whole list, with a cancellation
    /// check after each pass.
    /// </summary>
    private IList<ITriangle> SelfIntersectTriangles(IList<ITriangle> triangles, RTree<ITriangle> triangleRTree, bool final)
    {
        var step = this._newLogger.StartNewStep(triangles.Count);
        Intersect(triangles, triangleRTree, step);
        this._newLogger.FinishStep(step);

        if (IsCanceledTask())
            return new List<ITriangle>();

        DisposeDictionaries(triangles);
        step = this._newLogger.StartNewStep(triangles.Count);
        // The triangles that the tree holds within its own bounds are passed as the full triangle
        // set.
        IList<ITriangle> connectingTriangles = ConnectTriangles(triangles, triangleRTree.Contains(triangleRTree.getBounds()), step, final);

        this._newLogger.FinishStep(step);

        if (IsCanceledTask())
            return new List<ITriangle>();

        return connectingTriangles;
    }

    private IList<ITriangle> Select(IList<ITriangle> triangles, bool final)
    {
        if (!final)
            return triangles;

        return Select(triangles);
    }

    /// <summary>
    /// Builds a new list keeping only triangles whose excavation type is ExistingCut or
    /// ExistingFill, in input order.
    /// </summary>
    private IList<ITriangle> Select(IList<ITriangle> triangles)
    {
        var excavationTypesToBeChecked = new List<ExcavationType>
        {
            ExcavationType.ExistingCut,
            ExcavationType.ExistingFill
        };

        IList<ITriangle> result = (from triangle in triangles
                                   where CondA(triangle, excavationTypesToBeChecked)
                                   select triangle).ToList();
        return result;
    }

    /// <summary>
    /// A non-final run uses IsTriangleValid and a final run uses ShouldKeepTriangle.
    /// </summary>
    private bool IsValid(ITriangle triangle, TriangleFilter2 filter, bool final)
    {
        if (!final)
            return filter.IsTriangleValid(triangle);

        return filter.ShouldKeepTriangle(triangle);
    }

    /// <summary>
    /// Must run before any intersection pass, because the pair checks in Intersect read and write
    /// these dictionaries.
    /// </summary>
    private void InitDictionaries(IList<ITriangle> triangles)
    {
        foreach (var t in triangles)
            t.InitAlreadyIntersectedDictionary();
    }

    private void Init(Document doc)
    {
        _doc = doc;
    }

    private RTree<ITriangle> GetTriangleRTree(IList<ITriangle> triangles)
    {
        return this._spatialIndexBuilder.BuildIndex(triangles, 0.001);
    }

    private IList<ITriangle> Intersect(IList<ITriangle> triangles, RTree<ITriangle> triangleRTree)
    {
        var trianglesGroupedByI = GroupByI(triangles);
        var groupCount = trianglesGroupedByI.Count;
        var tasks = new Task[groupCount];

        var step = this._newLogger.StartNewStep(triangles.Count);
        for (var i = 0; i < tasks.Length; i++)
        {
            var temp = trianglesGroupedByI[i];
            var currentStep = step;
            tasks[i] = new Task(() => Intersect(temp, triangleRTree, currentStep));
            tasks[i].Start();
        }

        Task.WaitAll(tasks);
        this._newLogger.FinishStep(step);

        DisposeDictionaries(triangles);

        var trianglesWithFinalNewTriangles = new Task<IList<ITriangle>>[groupCount];
        // One progress unit for the whole triangulation pass, shared by all group tasks as the
        // parent of their per-triangle sub-steps.
        step = this._newLogger.StartNewStep(1);
        for (var i = 0; i < trianglesWithFinalNewTriangles.Length; i++)
        {
            var temp = trianglesGroupedByI[i];
            trianglesWithFinalNewTriangles[i] = new Task<IList<ITriangle>>(() => GetNewTriangles(temp, step));
            trianglesWithFinalNewTriangles[i].Start();
        }

        Task.WaitAll(trianglesWithFinalNewTriangles);
        this._newLogger.FinishStep(step);

        var newTriangles = trianglesWithFinalNewTriangles.SelectMany(t => t.Result).ToList();

        if (IsCanceledTask())
            return new List<ITriangle>();
        return newTriangles;
    }

    private void DisposeDictionaries(IList<ITriangle> triangles)
    {
        foreach (var t in triangles)
            t.DisposeAlreadyIntersectedDictionary();
    }

    private IList<ITriangle> SelfIntersectTriangles(IList<ITriangle> triangles, RTree<ITriangle> triangleRTree)
    {
        var step = this._newLogger.StartNewStep(triangles.Count);
        Intersect(triangles, triangleRTree, step);
        this._newLogger.FinishStep(step);

        if (IsCanceledTask())
            return new List<ITriangle>();

        DisposeDictionaries(triangles);

        step = this._newLogger.StartNewStep(triangles.Count);

        IList<ITriangle> newTriangles = GetNewTriangles(triangles, step);
        this._newLogger.FinishStep(step);

        if (IsCanceledTask())
            return new List<ITriangle>();

        return newTriangles;
    }

    /// <summary>
    /// A null step turns off per-triangle progress. A release stops the loop after the current
    /// triangle, leaving the rest of the group without lines.
    /// </summary>
    private void Intersect(IList<ITriangle> triangles, RTree<ITriangle> triangleRTree, EnvStep step)
    {
        EnvStep tempStep = null;

        for (var i = 0; i < triangles.Count; i++)
        {
            if (step != null)
                tempStep = this._newLogger.StartNewStep(1, step);

            Intersect(triangles[i], triangleRTree);

            if (step != null)
                this._newLogger.FinishStep(tempStep);

            if (IsCanceledTask())
                return;
        }
    }

    /// <summary>
    /// Uses the triangle's bounding rectangle to fetch candidates from the tree and tests only
    /// those the adjacency service accepts. Any crossing points found are added as lines to both
    /// triangles.
    /// </summary>
    private void Intersect(ITriangle triangle, RTree<ITriangle> triangleRTree)
    {
        var rectangle = triangle.Rectangle;
        List<ITriangle> fullIntersection = triangleRTree.Intersects(rectangle);
        List<ITriangle> filteredUnion = new List<ITriangle>();

        filteredUnion.Add(triangle);

        // The tree query returns the triangle itself, so it is removed here, and Except also drops
        // duplicate candidates.
        IList<ITriangle> firstIntersection = fullIntersection.Except(filteredUnion).ToList();

        foreach (var otherTriangle in firstIntersection.ToList())
        {
            if (IsCanceledTask())
                return;

            if (!this._triangleAdjacency.AreAdjacent(triangle, otherTriangle))
                continue;

            // Both directions are checked because only the first triangle records the pair. For
            // example, when A is processed before B, A records B, and B later sees
            // A.CheckIsAlreadyIntersected(B) as true and skips A.
            if (triangle.CheckIsAlreadyIntersected(otherTriangle) || otherTriangle.CheckIsAlreadyIntersected(triangle))
                continue;

            // Recorded before the points are computed, so a pair that turns out not to cross is
            // also not tested again.
            triangle.AddToAlreadyIntersectedDictionary(otherTriangle);

            var intersectionPoints = triangle.GetIntersectionPoints(otherTriangle);

            if (!CollectionChecks.HasItems(intersectionPoints))
                continue;

            // The same points go to both triangles so each one carries the crossing for its own
            // triangulation.
            triangle.AddIntersectionLines(intersectionPoints);

            otherTriangle.AddIntersectionLines(intersectionPoints);
        }
    }

    /// <summary>The triangles in groups for the parallel tasks (the partitioner's groups).</summary>
    private IList<IList<ITriangle>> GroupByI(IList<ITriangle> triangles)
    {
        return _partitioner.Partition(triangles);
    }

    /// <summary>
    /// Each triangle triangulated again along its intersection lines (one without lines stays as it is); a null step
    /// reports no progress.
    /// </summary>
    private IList<ITriangle> GetNewTriangles(IList<ITriangle> triangles, EnvStep step)
    {
        return Triangulate(triangles, step, TriangulationMode.Accurate);
    }

    /// <summary>
    /// The connect pass: the group's triangles triangulated along their lines, the final pass merging.
    /// </summary>
    private IList<ITriangle> ConnectTriangles(IList<ITriangle> triangles, IList<ITriangle> allTriangles, EnvStep step, bool final)
    {
        return Triangulate(triangles, step, final ? TriangulationMode.Merging : TriangulationMode.Accurate);
    }

    /// <summary>
    /// Triangulates the triangles one at a time and appends each result in input order. A release
    /// breaks the loop, and the partial list is returned to the caller.
    /// </summary>
    private IList<ITriangle> Triangulate(IList<ITriangle> triangles, EnvStep step, TriangulationMode mode)
    {
        var result = new List<ITriangle>();
        foreach (var triangle in triangles)
        {
            var tempStep = step != null ? this._newLogger.StartNewStep(1, step) : null;
            result.AddRange(triangle.RunConstrainedTriangulation(mode));
            if (step != null)
                this._newLogger.FinishStep(tempStep);
            if (IsCanceledTask())
                break;
        }
        return result;
    }

    /// <summary>The triangle is of one of the excavation types.</summary>
    private bool CondA(ITriangle triangle, IList<ExcavationType> excavationTypes)
    {
        // Compares the triangle's ExcavationType against each listed type.
        return excavationTypes.Contains(triangle.ExcavationType);
    }

    private bool IsCanceledTask()
    {
        return this._releasable.IsReleased();
    }

    /// <summary>
    /// Puts the vertical borders in their own R-tree, then cuts the cut/fill triangles along every
    /// border whose rectangle they overlap and returns the triangulated result.
    /// </summary>
    public IList<ITriangle> Refine(Document doc, IList<ITriangle> cutFillTriangles, IList<IVerticalBorder> verticalBorders)
    {
        _doc = doc;
        RTree<IVerticalBorder> verticalBorderRTree = InsertInRTree(verticalBorders);

        return Intersect(cutFillTriangles, verticalBorderRTree);
    }

    /// <summary>
    /// Inits dictionaries on both sets so the pair checks work across them. Only the old triangles
    /// query the tree of overlapping triangles, and lines are added to both sets, but only the old
    /// triangles' lines are returned. These can include lines the old triangles held before this
    /// call.
    /// </summary>
    public IList<EnvLine> Refine(Document doc, IList<ITriangle> oldTriangles, IList<ITriangle> overlappingTriangles)
    {
        Init(doc);
        InitDictionaries(oldTriangles);
        InitDictionaries(overlappingTriangles);

        var overlappingTriangleRTree = GetTriangleRTree(overlappingTriangles);

        IntersectWithOverlappingTriangles(oldTriangles, overlappingTriangleRTree);

        // The crossing lines that the old triangles gained (the tool's own lines only).
        var newTriangles = oldTriangles.SelectMany(t => t.IntersectionLines).OfType<EnvLine>().ToList();

        return newTriangles;
    }

    /// <summary>
    /// Runs the old triangles' groups in parallel against the overlapping tree, with no progress
    /// reporting because the step is null.
    /// </summary>
    private void IntersectWithOverlappingTriangles(IList<ITriangle> triangles, RTree<ITriangle> overlappingTriangleRTree)
    {
        var trianglesGroupedByI = GroupByI(triangles);
        var tasks = new Task[trianglesGroupedByI.Count];

        for (int i = 0; i < tasks.Length; i++)
        {
            var temp = trianglesGroupedByI[i];
            tasks[i] = new Task(() => Intersect(temp, overlappingTriangleRTree, null));
            tasks[i].Start();
        }

        Task.WaitAll(tasks);
    }

    /// <summary>
    /// Each task cuts its group along the borders and triangulates it in one go, so there is a
    /// single WaitAll and no cancellation check here.
    /// </summary>
    private IList<ITriangle> Intersect(IList<ITriangle> triangles, RTree<IVerticalBorder> verticalBorderRTree)
    {
        var trianglesGroupedByI = GroupByI(triangles);
        var trianglesWithFinalNewTriangles = new Task<IList<ITriangle>>[trianglesGroupedByI.Count];

        for (var i = 0; i < trianglesWithFinalNewTriangles.Length; i++)
        {
            var temp = trianglesGroupedByI[i];
            trianglesWithFinalNewTriangles[i] = new Task<IList<ITriangle>>(() => IntersectWithVerticalBordersAndGetNewTriangles(temp, verticalBorderRTree));
            trianglesWithFinalNewTriangles[i].Start();
        }

        Task.WaitAll(trianglesWithFinalNewTriangles);

        var newTriangles = trianglesWithFinalNewTriangles.SelectMany(t => t.Result).ToList();

        // Disposes the dictionaries of the triangulated output, not of the input triangles.
        DisposeDictionaries(newTriangles);
        return newTriangles;
    }

    private IList<ITriangle> IntersectWithVerticalBordersAndGetNewTriangles(IList<ITriangle> triangles, RTree<IVerticalBorder> verticalBorderRTree)
    {
        IntersectWithVerticalBorders(triangles, verticalBorderRTree);
        return GetNewTriangles(triangles, null);
    }

    /// <summary>
    /// Keys each border by its own rectangle, so the tree returns borders whose rectangles overlap
    /// a triangle's rectangle.
    /// </summary>
    private RTree<IVerticalBorder> InsertInRTree(IList<IVerticalBorder> verticalBorders)
    {
        var verticalBorderRTree = new RTree<IVerticalBorder>();

        foreach (var verticalBorder in verticalBorders)
            verticalBorderRTree.Add(verticalBorder.Rectangle, verticalBorder);

        return verticalBorderRTree;
    }

    private void IntersectWithVerticalBorders(IList<ITriangle> triangles, RTree<IVerticalBorder> verticalBorderRTree)
    {
        foreach (var triangle in triangles)
        {
            // Invalid triangles get no border lines but are still passed on to triangulation.
            if (!triangle.IsValid())
                continue;

            foreach (var verticalBorder in verticalBorderRTree.Intersects(triangle.Rectangle).ToList())
            {
                IList<EnvPoint> intersectionPoints = triangle.IntersectWithVerticalBorder(verticalBorder);

                // The points are added even when the border yields none.
                triangle.AddIntersectionLines(intersectionPoints);
            }
        }
    }
}
