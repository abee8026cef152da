/*
 * Rebuilds triangulated surfaces from existing triangles, faces and extra lines. Each public
 * HealSourceTree overload stores the document and gathers lines. It splits them through the line
 * simplifier at a chosen tolerance and turns them into surface loops plus one padded bounding
 * rectangle. Connections are built on those loops, and the chosen loops are triangulated and
 * refined. Depending on the overload, the triangles are then clipped, intersected, classified or
 * filtered against reference triangles, and grouped into connected sets. Most stages are wrapped
 * in logger steps, and several overloads poll the shared releasable between stages, returning an
 * empty result once it reports release.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class TriangleSurfaceBuilder : ITriangulationService
{
    /// <summary>
    /// Collaborators passed in through the constructor; each private stage helper forwards its work
    /// to one of them, or to a fresh helper object it creates itself.
    /// </summary>
    private readonly ILineSimplifier _lineSimplifier;
    private readonly ITriangleRefiner _triangleRefiner;
    private readonly LoopBuilder _loopBuilder;
    private readonly GeometryHelper _geometryHelper;
    private readonly IPartitioner _partitioner;
    private readonly ISpatialIndexBuilder _spatialIndexBuilder;
    private readonly TriangleFilter2 _triangleFilter;
    private readonly INewLogger _envLogger;
    private readonly IEnvTransformer _envTransformer;
    private readonly IReleasable _releasable;
    private readonly LineProvider _lineProvider;
    private readonly ITriangleBuilder2 _triangleBuilder;
    private readonly ITriangleLineClipper _triangleLineClipper;
    private readonly TriangleIntersector _triangleIntersector;

    /// <summary>
    /// Assigned at the start of every public overload before any stage helper reads it, including
    /// the helpers run on worker tasks in FilterByLineIndex, so concurrent calls on one instance
    /// share this value.
    /// </summary>
    private Document doc;
    /// <summary>
    /// Assigned true by the faces overload, to the caller's flag by the cut-triangle overload and
    /// false by the side overload; the other overloads leave whatever value an earlier call stored.
    /// </summary>
    private bool _puttingTriangleOnFullTriangle;

    /// <summary>
    /// Stores each dependency as given, without checks, so a null one only fails at the stage that
    /// first calls it.
    /// </summary>
    public TriangleSurfaceBuilder(
        ILineSimplifier lineSimplifier,
        ITriangleRefiner triangleRefiner,
        LoopBuilder loopBuilder,
        GeometryHelper geometryHelper,
        IPartitioner partitioner,
        ISpatialIndexBuilder spatialIndexBuilder,
        TriangleFilter2 triangleFilter,
        INewLogger envLogger,
        IEnvTransformer envTransformer,
        IReleasable releasable,
        LineProvider lineProvider,
        ITriangleBuilder2 triangleBuilder,
        ITriangleLineClipper triangleLineClipper,
        TriangleIntersector triangleIntersector)
    {
        _lineSimplifier = lineSimplifier;
        _triangleRefiner = triangleRefiner;
        _loopBuilder = loopBuilder;
        _geometryHelper = geometryHelper;
        _partitioner = partitioner;
        _spatialIndexBuilder = spatialIndexBuilder;
        _triangleFilter = triangleFilter;
        _envLogger = envLogger;
        _envTransformer = envTransformer;
        _releasable = releasable;
        _lineProvider = lineProvider;
        _triangleBuilder = triangleBuilder;
        _triangleLineClipper = triangleLineClipper;
        _triangleIntersector = triangleIntersector;
    }

    /// <summary>
    /// Faces-and-boundary overload: face edges and boundary lines are merged and split, and every
    /// resulting loop, including the bounding rectangle, is kept only if its centre lies inside the
    /// boundary lines. There is no loop-state filter and no abort polling here. boundaryLines must
    /// be non-null, because GetAllLines concatenates it before FilterByLines ever sees it.
    /// </summary>
    public IList<IList<ITriangle>> HealSourceTree(Document doc, IList<SurfaceLoop> faces, IList<IRevitLine> boundaryLines)
    {
        SetDocument(doc);
        _puttingTriangleOnFullTriangle = true;
        IList<IRevitLine> allLines = GetAllLines(faces, boundaryLines);
        IList<SurfaceLoop> loops = GetSurfaceLoops(allLines, false);
        // Connections are built on the loop objects in place, so this must run before the loops
        // are filtered or triangulated.
        ResolveLoops(loops);
        IList<SurfaceLoop> insideLoops = FilterByLines(loops, boundaryLines);
        IList<ITriangle> triangles = BuildTriangles(insideLoops);
        IList<ITriangle> refinedTriangles = RefineTriangles(triangles, true);
        return GetTrianglesGroupedByGroups(refinedTriangles);
    }

    private IList<SurfaceLoop> FilterByLines(IList<SurfaceLoop> loops, IList<IRevitLine> lines)
    {
        // A null line list gives a null tree, and IsInsideLines then lets every loop through;
        // 0.001 is the tolerance handed to the index builder.
        RTree.RTree<IRevitLine> linesTree = lines == null ? null : _spatialIndexBuilder.BuildIndex(lines, 0.001);
        return FilterByLineIndex(loops, linesTree);
    }

    /// <summary>
    /// Splits the loops into the partitioner's chunks and starts one task per chunk. It waits for
    /// all of them and concatenates the kept loops in chunk order, so the output order follows the
    /// partitions. With zero chunks, WaitAll returns at once and the result is empty. An exception
    /// in any chunk surfaces from WaitAll as an AggregateException.
    /// </summary>
    private IList<SurfaceLoop> FilterByLineIndex(IList<SurfaceLoop> loops, RTree.RTree<IRevitLine> linesTree)
    {
        IList<IList<SurfaceLoop>> chunks = SplitIntoChunks(loops);
        Task<IList<SurfaceLoop>>[] tasks = new Task<IList<SurfaceLoop>>[chunks.Count];
        for (int i = 0; i < chunks.Count; i++)
        {
            IList<SurfaceLoop> chunk = chunks[i];
            // chunk is declared inside the loop body, so each lambda captures its own chunk;
            // capturing i instead would let tasks see a later index.
            tasks[i] = new Task<IList<SurfaceLoop>>(() => FilterChunk(chunk, linesTree));
            tasks[i].Start();
        }
        Task.WaitAll(tasks);
        // Result does not block here because WaitAll has already completed every task.
        return tasks.SelectMany(x => x.Result).ToList();
    }

    private IList<SurfaceLoop> FilterChunk(IList<SurfaceLoop> loops, RTree.RTree<IRevitLine> linesTree)
    {
        return loops.Where(x => IsInsideLines(x, linesTree)).ToList();
    }

    /// <summary>
    /// A loop is triangulated only when it has a state and that state is not final; loops with no
    /// state are skipped.
    /// </summary>
    private bool IsLoopToTriangulate(SurfaceLoop loop)
    {
        return !loop.IsFinalState() && loop.HasState();
    }

    /// <summary>
    /// A null tree accepts every loop, while a loop with no centre point is always rejected.
    /// Otherwise the centre is tested against the indexed lines, with 11 passed through to the
    /// helper.
    /// </summary>
    private bool IsInsideLines(SurfaceLoop loop, RTree.RTree<IRevitLine> linesTree)
    {
        if (linesTree == null)
        {
            return true;
        }
        EnvPoint center = loop.GetCenterPoint(doc);
        if (center == null)
        {
            return false;
        }
        return new GeometryHelpers().IsPointInsideLines(center, linesTree, 11);
    }

    private void SetDocument(Document document)
    {
        doc = document;
    }

    private void ResolveLoops(IList<SurfaceLoop> loops)
    {
        // Each stage opens a logger step with StartNewStep and closes it with FinishStep; if the
        // wrapped call throws, FinishStep is not reached.
        EnvStep step = _envLogger.StartNewStep(1);
        _geometryHelper.BuildConnections(doc, loops);
        _envLogger.FinishStep(step);
    }

    private IList<IList<ITriangle>> GetTrianglesGroupedByGroups(IList<ITriangle> result)
    {
        EnvStep step = _envLogger.StartNewStep(1);
        // Splits the flat triangle list into lists of connected triangles, as decided by the loop
        // builder.
        IList<IList<ITriangle>> trianglesGroupedByGroups = _loopBuilder.GroupConnected(result);
        _envLogger.FinishStep(step);
        return trianglesGroupedByGroups;
    }

    private IList<SurfaceLoop> Flatten(IList<IList<SurfaceLoop>> loopGroups)
    {
        // Keeps region order and the order of loops inside each region.
        return loopGroups.SelectMany(x => x).ToList();
    }

    private IList<ITriangle> BuildTriangles(IList<SurfaceLoop> loops)
    {
        EnvStep step = _envLogger.StartNewStep(1);
        IList<ITriangle> triangles = _triangleBuilder.BuildTriangles(doc, loops);
        _envLogger.FinishStep(step);
        return triangles;
    }

    private IList<ITriangle> RefineTriangles(IList<ITriangle> triangles, bool refine)
    {
        EnvStep step = _envLogger.StartNewStep(1);
        // 1e-05 is the refiner's tolerance; the refine flag comes from the caller, and the
        // merge-with-borders paths pass false.
        IList<ITriangle> refinedTriangles = _triangleRefiner.Refine(triangles, 1e-05, refine);
        _envLogger.FinishStep(step);
        return refinedTriangles;
    }

    private IList<SurfaceLoop> GetSurfaceLoops(IList<IRevitLine> lines, bool simplify)
    {
        EnvStep step = _envLogger.StartNewStep(1);
        // The simplify flag is passed to SurfaceLoopBuilder unchanged; the regions it returns are
        // flattened into one list.
        List<IList<SurfaceLoop>> regions = new SurfaceLoopBuilder(doc, lines, simplify).GetRegions().ToList();
        IList<SurfaceLoop> loops = Flatten(regions);
        // The bounding rectangle is appended after all region loops, so it is always last when
        // present.
        SurfaceLoop boundingLoop = CreateBoundingLoop(loops);
        if (boundingLoop != null)
        {
            loops.Add(boundingLoop);
        }
        _envLogger.FinishStep(step);
        return loops;
    }

    /// <summary>
    /// Builds a rectangle padded by 1 around every loop point in X and Y, at Z 0. For example,
    /// points spanning x 2..5 and y 0..3 give corners (1,-1), (6,-1), (6,4) and (1,4). Z values of
    /// the input are ignored. With no points at all it returns null and no rectangle is added.
    /// </summary>
    private SurfaceLoop CreateBoundingLoop(IList<SurfaceLoop> loops)
    {
        List<EnvPoint> points = loops.SelectMany(x => x.GetLoopPoints()).ToList();
        if (!CollectionChecks.HasItems(points))
        {
            return null;
        }
        double offset = 1d;
        double minX = points.Min(p => p.X) - offset;
        double maxX = points.Max(p => p.X) + offset;
        double minY = points.Min(p => p.Y) - offset;
        double maxY = points.Max(p => p.Y) + offset;
        List<EnvPoint> corners = new List<EnvPoint>
        {
            new EnvPoint(minX, minY, 0d),
            new EnvPoint(maxX, minY, 0d),
            new EnvPoint(maxX, maxY, 0d),
            new EnvPoint(minX, maxY, 0d)
        };
        List<IRevitLine> lines = new List<IRevitLine>();
        for (int i = 0; i < corners.Count; i++)
        {
            // The last corner wraps to index 0, so four corners give four lines and the rectangle
            // closes.
            int next = i == corners.Count - 1 ? 0 : i + 1;
            lines.Add(new EnvLine(corners[i], corners[next]));
        }
        return new SurfaceLoop(doc, lines);
    }

    private IList<IRevitLine> GetAllLines(IList<SurfaceLoop> faces, IList<IRevitLine> lines)
    {
        // Face edges come first, then the extra lines; a null lines list makes Concat throw.
        List<IRevitLine> allLines = GetFaceLines(faces).Concat(lines).ToList();
        // Default splitting tolerance, the same value used when intensity splitting is off.
        return GetSplittedLines(allLines, 0.0032808398950131233);
    }

    private IList<IRevitLine> GetFaceLines(IList<SurfaceLoop> faces)
    {
        return faces.SelectMany(x => x.Lines).ToList();
    }

    /// <summary>
    /// digit is the tolerance passed to the line simplifier; callers use the default value, one
    /// tenth of it for finer splitting, or twice it for the single-triangle overload.
    /// </summary>
    private IList<IRevitLine> GetSplittedLines(IList<IRevitLine> lines, double digit)
    {
        return _lineSimplifier.SimplifyLines(doc, lines, digit);
    }

    /// <summary>
    /// Source-triangle overload: only the triangles' own borders are split and re-looped. The
    /// refined triangles are intersected with the source triangles and filtered with
    /// BuildResultingSurface. The outer step of 8 matches the eight stage steps run inside it. This
    /// overload does not poll for release.
    /// </summary>
    public IList<IList<ITriangle>> HealSourceTree(Document doc, IList<ITriangle> sourceTriangles)
    {
        SetDefaultState(doc);
        EnvStep healStep = _envLogger.StartNewStep(8);
        // An empty extra-line list and false mean only valid triangle borders, split at the
        // default tolerance.
        IList<IRevitLine> allLines = GetAllLinesFromTrianglesAndLines(sourceTriangles, new List<EnvLine>(), false);
        IList<SurfaceLoop> loops = GetSurfaceLoops(allLines, false);
        ResolveLoops(loops);
        IList<SurfaceLoop> loopsToTriangulate = GetLoopsToTriangulate(loops);
        IList<ITriangle> triangles = BuildTriangles(loopsToTriangulate);
        IList<ITriangle> refinedTriangles = RefineTriangles(triangles, true);
        IList<ITriangle> intersectedTriangles = IntersectTriangles(refinedTriangles, sourceTriangles);
        IList<ITriangle> trianglesInFirstLay = GetTrianglesInFirstLay(intersectedTriangles, sourceTriangles, false);
        IList<IList<ITriangle>> result = GetTrianglesGroupedByGroups(trianglesInFirstLay);
        _envLogger.FinishStep(healStep);
        return result;
    }

    /// <summary>
    /// Cut overload: new triangle borders plus newLines are re-looped and triangulated. When
    /// mergeWithBorders is true, refinement is turned off and BuildBorderedSurface is used instead
    /// of BuildResultingSurface. clipByNewLines chooses whether triangles are clipped by newLines.
    /// Attributes are classified from cutTriangles before selection. Release is polled after each
    /// stage, returning an empty outer list.
    /// </summary>
    public IList<IList<ITriangle>> HealSourceTree(
        Document doc,
        IList<ITriangle> newTriangles,
        IList<EnvLine> newLines,
        IList<ITriangle> cutTriangles,
        bool clipByNewLines = true,
        bool default2022LogicExistingTrisSplit = false,
        bool mergeWithBorders = false)
    {
        SetDefaultState(doc);
        _puttingTriangleOnFullTriangle = default2022LogicExistingTrisSplit;
        IList<IRevitLine> allLines = GetAllLinesFromTrianglesAndLines(newTriangles, newLines, false);
        // Polled between stages so a released run stops early instead of running the remaining
        // stages.
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        IList<SurfaceLoop> loops = GetSurfaceLoops(allLines, false);
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        ResolveLoops(loops);
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        IList<SurfaceLoop> loopsToTriangulate = GetLoopsToTriangulate(loops);
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        IList<ITriangle> triangles = BuildTriangles(loopsToTriangulate);
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        IList<ITriangle> refinedTriangles = RefineTriangles(triangles, !mergeWithBorders);
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        IList<ITriangle> clippedTriangles = ClipTrianglesIfNeeded(refinedTriangles, clipByNewLines, newLines);
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        // Classification reads cutTriangles and must run before GetTrianglesInFirstLay, which
        // selects from the same clipped triangles.
        TransferAttributes(clippedTriangles, cutTriangles);
        IList<ITriangle> trianglesInFirstLay = GetTrianglesInFirstLay(clippedTriangles, cutTriangles, mergeWithBorders);
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        return GetTrianglesGroupedByGroups(trianglesInFirstLay);
    }

    /// <summary>
    /// True once the shared releasable reports release; nothing in this class resets it.
    /// </summary>
    private bool IsOperationAborted()
    {
        return _releasable.IsReleased();
    }

    /// <summary>
    /// When clip is false, the same list instance comes back unchanged; when true, a nested logger
    /// step is opened inside ClipTriangles.
    /// </summary>
    private IList<ITriangle> ClipTrianglesIfNeeded(IList<ITriangle> triangles, bool clip, IList<EnvLine> lines)
    {
        EnvStep step = _envLogger.StartNewStep(1);
        IList<ITriangle> result = clip ? ClipTriangles(triangles, lines) : triangles;
        _envLogger.FinishStep(step);
        return result;
    }

    private IList<ITriangle> ClipTriangles(IList<ITriangle> triangles, IList<EnvLine> lines)
    {
        EnvStep step = _envLogger.StartNewStep(1);
        // The document, triangles and lines go to the clipper's ExcludeTrianglesInterceptedBy, and
        // its returned list replaces the input.
        IList<ITriangle> result = _triangleLineClipper.ExcludeTrianglesInterceptedBy(doc, triangles, lines);
        _envLogger.FinishStep(step);
        return result;
    }

    /// <summary>
    /// mergeWithBorders picks the filter: BuildBorderedSurface when true, BuildResultingSurface
    /// when false, both given the same triangles and reference triangles.
    /// </summary>
    private IList<ITriangle> GetTrianglesInFirstLay(
        IList<ITriangle> triangles,
        IList<ITriangle> cutTriangles,
        bool mergeWithBorders)
    {
        EnvStep step = _envLogger.StartNewStep(1);
        IList<ITriangle> result = mergeWithBorders
            ? MergeTriangles(triangles, cutTriangles)
            : _triangleFilter.BuildResultingSurface(doc, triangles, cutTriangles);
        _envLogger.FinishStep(step);
        return result;
    }

    private IList<ITriangle> MergeTriangles(IList<ITriangle> triangles, IList<ITriangle> cutTriangles)
    {
        return _triangleFilter.BuildBorderedSurface(doc, triangles, cutTriangles);
    }

    private IList<ITriangle> IntersectTriangles(IList<ITriangle> triangles, IList<ITriangle> sourceTriangles)
    {
        EnvStep step = _envLogger.StartNewStep(1);
        // Intersects the refined triangles with the reference triangles and returns the
        // intersector's new list.
        IList<ITriangle> result = _triangleIntersector.GetTriangles(doc, triangles, sourceTriangles);
        _envLogger.FinishStep(step);
        return result;
    }

    private IList<SurfaceLoop> GetLoopsToTriangulate(IList<SurfaceLoop> loops)
    {
        // Keeps input order; only loops with a non-final state pass.
        return loops.Where(IsLoopToTriangulate).ToList();
    }

    /// <summary>
    /// Collects every triangle border and removes duplicates by IRevitLine equality through a
    /// HashSet. Unbound or too-short lines are dropped, the extra lines are put in front, and
    /// everything is split. For example, intensitySplitting true gives 0.000328…, one tenth of the
    /// default 0.00328…. The extra lines bypass IsValidLine.
    /// </summary>
    private IList<IRevitLine> GetAllLinesFromTrianglesAndLines(IList<ITriangle> triangles,
        IList<EnvLine> linesToAdd, bool intensitySplitting)
    {
        EnvStep step = _envLogger.StartNewStep(1);
        List<IRevitLine> triangleLines = triangles.SelectMany(x => x.Borders)
            .ToHashSet()
            .Select(x => x)
            .Where(IsValidLine)
            .ToList();
        // Concat<IRevitLine> lets the EnvLine list join the border list without a separate cast.
        List<IRevitLine> allLines = linesToAdd.Concat<IRevitLine>(triangleLines).ToList();
        double digit = intensitySplitting ? 0.00032808398950131233 : 0.0032808398950131233;
        IList<IRevitLine> res = GetSplittedLines(allLines, digit);
        _envLogger.FinishStep(step);
        return res;
    }

    /// <summary>
    /// Only stores the document; it sets no other field.
    /// </summary>
    private void SetDefaultState(Document document)
    {
        SetDocument(document);
    }

    /// <summary>
    /// Single-triangle overload: without intersection lines, the same triangle is returned alone
    /// and the document is not set. Otherwise its borders and intersection lines are moved into the
    /// triangle's frame and split at twice the default tolerance. Simplified loops are built, and
    /// every loop is triangulated with no state or line filter. The result is mapped back and gets
    /// the source's Type, HostElementId and ExcavationType.
    /// </summary>
    public IList<ITriangle> HealSourceTree(Document doc, ITriangle triangle)
    {
        if (!HasIntersectionLines(triangle))
        {
            return new List<ITriangle> { triangle };
        }
        SetDefaultState(doc);
        IList<IRevitLine> triangleLines = GetTriangleLines(triangle);
        IList<IRevitLine> transformedLines = TransformLines(triangle, triangleLines);
        IList<IRevitLine> splittedLines = GetSplittedLines(transformedLines, 0.006561679790026247);
        IList<SurfaceLoop> loops = GetSurfaceLoops(splittedLines, true);
        ResolveLoops(loops);
        // A null line list makes FilterByLines keep every loop, including the bounding rectangle.
        IList<SurfaceLoop> filteredLoops = FilterByLines(loops, null);
        IList<ITriangle> triangles = BuildTriangles(filteredLoops);
        IList<ITriangle> result = TransformBack(triangles, triangle);
        SetType(result, triangle.Type);
        SetHostElementId(result, triangle.HostElementId);
        SetExcavationType(result, triangle.ExcavationType);
        return result;
    }

    /// <summary>
    /// Loop-overlap overload: if no loop in others overlaps the surfaces, the surfaces list itself
    /// is returned. If every surface is covered by one overlapping loop, the result is empty.
    /// Otherwise the uncovered surfaces and overlapping loops are re-looped together, and the
    /// rebuilt loops that sit inside an uncovered surface but outside all overlapping loops are
    /// kept.
    /// </summary>
    public IList<SurfaceLoop> HealSourceTree(Document doc, IList<SurfaceLoop> surfaces, IList<SurfaceLoop> others)
    {
        SetDefaultState(doc);
        IList<SurfaceLoop> overlappingLoops = GetOverlappingLoops(others, surfaces);
        if (!overlappingLoops.Any())
        {
            return surfaces;
        }
        IList<SurfaceLoop> notCoveredLoops = GetNotCoveredLoops(surfaces, overlappingLoops);
        if (!notCoveredLoops.Any())
        {
            return new List<SurfaceLoop>();
        }
        // Resolves to the two-argument loop overload, which splits, re-loops and keeps only pieces
        // inside one of the combined loops.
        IList<SurfaceLoop> rebuiltLoops = HealSourceTree(doc, notCoveredLoops.Concat(overlappingLoops).ToList());
        return GetLoopsInsideAndOutside(notCoveredLoops, overlappingLoops, rebuiltLoops);
    }

    private IList<SurfaceLoop> GetNotCoveredLoops(IList<SurfaceLoop> loops, IList<SurfaceLoop> others)
    {
        return loops.Where(x => IsNotCovered(x, others)).ToList();
    }

    /// <summary>
    /// Covered means all of the loop's points lie inside one single other loop; points spread
    /// across two others leave it uncovered.
    /// </summary>
    private bool IsNotCovered(SurfaceLoop loop, IList<SurfaceLoop> others)
    {
        IList<EnvPoint> points = loop.GetLoopPoints();
        return !others.Any(x => points.All(x.ContainsPoint));
    }

    /// <summary>
    /// The test points for each surface are the start point of each of its lines plus its centre
    /// point.
    /// </summary>
    private IList<SurfaceLoop> GetOverlappingLoops(IList<SurfaceLoop> loops, IList<SurfaceLoop> surfaces)
    {
        List<EnvPoint> surfacePoints = surfaces
            .SelectMany(x => x.GetAllLines().Select(l => l.StartPoint).Append(x.GetCenterPoint(doc)))
            .ToList();
        return loops.Where(x => IsOverlapping(x, surfaces, surfacePoints)).ToList();
    }

    /// <summary>
    /// Three tests in order: any surface point inside this loop, then any of this loop's line
    /// starts or centre inside any surface, and finally any of its lines lying on a surface per
    /// ContainsLine.
    /// </summary>
    private bool IsOverlapping(SurfaceLoop loop, IList<SurfaceLoop> surfaces, List<EnvPoint> surfacePoints)
    {
        if (surfacePoints.Any(loop.ContainsPoint))
        {
            return true;
        }
        if (loop.GetAllLines()
            .Select(x => x.StartPoint)
            .Append(loop.GetCenterPoint(doc))
            .ToList()
            .Any(p => surfaces.Any(s => s.ContainsPoint(p))))
        {
            return true;
        }
        return loop.GetAllLines().Any(l => surfaces.Any(s => IsLineOnLoop(l, s)));
    }

    private bool IsLineOnLoop(IRevitLine line, SurfaceLoop loop)
    {
        return loop.ContainsLine(line);
    }

    /// <summary>
    /// Surface overload: all surface lines are split at the finest tolerance and turned into
    /// simplified loops, which are then connected. Only loops whose centre lies inside one of the
    /// original surfaces are returned.
    /// </summary>
    public IList<SurfaceLoop> HealSourceTree(Document doc, IList<SurfaceLoop> surfaces)
    {
        SetDefaultState(doc);
        IList<IRevitLine> lines = GetSurfaceLines(surfaces);
        IList<IRevitLine> splittedLines = GetSplittedLines(lines, 0.00032808398950131233);
        IList<SurfaceLoop> loops = GetSurfaceLoops(splittedLines, true);
        ResolveLoops(loops);
        IList<SurfaceLoop> filteredLoops = FilterByLines(loops, null);
        return FilterBySurfaces(filteredLoops, surfaces);
    }

    /// <summary>
    /// Candidates come from surfaces whose bounds intersect this loop's bounds; only then is the
    /// centre point tested against each candidate.
    /// </summary>
    private bool IsInsideAnySurface(SurfaceLoop loop, RTree.RTree<SurfaceLoop> surfacesTree)
    {
        EnvPoint center = loop.GetCenterPoint(doc);
        return surfacesTree.Intersects(loop.GetBounds()).Any(x => x.ContainsPoint(center));
    }

    private IList<SurfaceLoop> GetLoopsInsideAndOutside(
        IList<SurfaceLoop> insideLoops,
        IList<SurfaceLoop> outsideLoops,
        IList<SurfaceLoop> candidates)
    {
        return candidates.Where(x => IsInsideAndOutside(x, insideLoops, outsideLoops)).ToList();
    }

    /// <summary>
    /// For example, a piece whose centre lies in an uncovered surface and in no overlapping loop is
    /// kept; a centre inside any overlapping loop drops it.
    /// </summary>
    private bool IsInsideAndOutside(SurfaceLoop loop, IList<SurfaceLoop> insideLoops, IList<SurfaceLoop> outsideLoops)
    {
        EnvPoint center = loop.GetCenterPoint(doc);
        return insideLoops.Any(x => x.ContainsPoint(center)) && outsideLoops.All(x => !x.ContainsPoint(center));
    }

    /// <summary>The loops inside one of the surfaces (the surfaces' boxes searched first).</summary>
    private IList<SurfaceLoop> FilterBySurfaces(IList<SurfaceLoop> loops, IList<SurfaceLoop> surfaces)
    {
        // A fresh tree is built on every call, keyed by each surface's bounds.
        var surfacesTree = new RTree.RTree<SurfaceLoop>();
        foreach (SurfaceLoop surface in surfaces)
            surfacesTree.Add(surface.GetBounds(), surface);
        return loops.Where(x => IsInsideAnySurface(x, surfacesTree)).ToList();
    }

    /// <summary>The loops in groups for the parallel tasks (the partitioner's groups).</summary>
    private IList<IList<SurfaceLoop>> SplitIntoChunks(IList<SurfaceLoop> loops)
    {
        // The partitioner alone decides the chunk count and sizes.
        return _partitioner.Partition(loops);
    }

    /// <summary>A bounded side longer than the tool's shortest line.</summary>
    private static bool IsValidLine(IRevitLine line)
    {
        return line.IsBound && line.Length > GlobalTolerance.MinLineLength;
    }

    private IList<IRevitLine> GetSurfaceLines(IList<SurfaceLoop> surfaces)
    {
        // Reads GetAllLines from each surface, whereas GetFaceLines reads the Lines property.
        return surfaces.SelectMany(x => x.GetAllLines()).ToList();
    }

    /// <summary>
    /// This setter and the two below it write the value onto every triangle in the list in place.
    /// </summary>
    private void SetExcavationType(IList<ITriangle> triangles, ExcavationType excavationType)
    {
        foreach (ITriangle triangle in triangles)
        {
            triangle.ExcavationType = excavationType;
        }
    }

    private void SetHostElementId(IList<ITriangle> triangles, ElementId hostElementId)
    {
        foreach (ITriangle triangle in triangles)
        {
            triangle.HostElementId = hostElementId;
        }
    }

    private void SetType(IList<ITriangle> triangles, TriType type)
    {
        foreach (ITriangle triangle in triangles)
        {
            triangle.Type = type;
        }
    }

    private bool HasIntersectionLines(ITriangle triangle)
    {
        // True only when CollectionChecks.HasItems reports items in the triangle's intersection
        // lines.
        return CollectionChecks.HasItems<IRevitLine>(triangle.IntersectionLines);
    }

    private IList<ITriangle> TransformBack(IList<ITriangle> triangles, ITriangle triangle)
    {
        // TransformInversed maps the triangles built in the triangle's frame back to where the
        // source triangle sits.
        return _envTransformer.Transform(triangles, triangle.TransformInversed);
    }

    private IList<IRevitLine> TransformLines(ITriangle triangle, IList<IRevitLine> lines)
    {
        // Each line is moved into the triangle's frame through its Transform before splitting.
        return lines.Select(x => x.CreateTransformed(triangle.Transform)).ToList();
    }

    private IList<IRevitLine> GetTriangleLines(ITriangle triangle)
    {
        // Borders come first, then intersection lines.
        return triangle.Borders.Concat<IRevitLine>(triangle.IntersectionLines).ToList();
    }

    /// <summary>
    /// Side overload: it returns a flat list rather than groups. New side borders are re-looped and
    /// triangulated, intersected with fullTrs and filtered with BuildResultingSurface.
    /// intensitySplitting selects the finer tolerance. Release is polled between stages, returning
    /// an empty list.
    /// </summary>
    public IList<ITriangle> HealSourceTree(
        Document doc,
        IList<ITriangle> newSides,
        IList<ITriangle> fullTrs,
        bool intensitySplitting,
        ElementId hostElementId)
    {
        SetDefaultState(doc);
        _puttingTriangleOnFullTriangle = false;
        IList<IRevitLine> allLines = GetAllLinesFromTrianglesAndLines(newSides, new List<EnvLine>(), intensitySplitting);
        if (IsOperationAborted()) return new List<ITriangle>();
        IList<SurfaceLoop> loops = GetSurfaceLoops(allLines, false);
        if (IsOperationAborted()) return new List<ITriangle>();
        ResolveLoops(loops);
        if (IsOperationAborted()) return new List<ITriangle>();
        IList<SurfaceLoop> loopsToTriangulate = GetLoopsToTriangulate(loops);
        if (IsOperationAborted()) return new List<ITriangle>();
        IList<ITriangle> triangles = BuildTriangles(loopsToTriangulate);
        if (IsOperationAborted()) return new List<ITriangle>();
        IList<ITriangle> refinedTriangles = RefineTriangles(triangles, true);
        if (IsOperationAborted()) return new List<ITriangle>();
        IList<ITriangle> intersectedTriangles = IntersectTriangles(refinedTriangles, fullTrs);
        if (IsOperationAborted()) return new List<ITriangle>();
        return GetTrianglesInFirstLay(intersectedTriangles, fullTrs, false);
    }

    /// <summary>
    /// Overload where useNewLines only controls whether newLines join the split lines. Clipping
    /// always runs against newLines, and no attributes are classified. mergeWithBorders turns
    /// refinement off and picks BuildBorderedSurface.
    /// </summary>
    public IList<IList<ITriangle>> HealSourceTree(
        Document doc,
        IList<ITriangle> newTriangles,
        IList<ITriangle> cutTriangles,
        IList<EnvLine> newLines,
        bool useNewLines,
        bool mergeWithBorders,
        bool intensitySplitting)
    {
        SetDefaultState(doc);
        EnvStep healStep = _envLogger.StartNewStep(8);
        IList<EnvLine> linesToAdd;
        if (!useNewLines)
        {
            linesToAdd = new List<EnvLine>();
        }
        else
        {
            linesToAdd = newLines;
        }
        IList<IRevitLine> allLines = GetAllLinesFromTrianglesAndLines(newTriangles, linesToAdd, intensitySplitting);
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        IList<SurfaceLoop> loops = GetSurfaceLoops(allLines, false);
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        ResolveLoops(loops);
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        IList<SurfaceLoop> loopsToTriangulate = GetLoopsToTriangulate(loops);
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        IList<ITriangle> triangles = BuildTriangles(loopsToTriangulate);
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        IList<ITriangle> refinedTriangles = RefineTriangles(triangles, !mergeWithBorders);
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        IList<ITriangle> clippedTriangles = ClipTrianglesIfNeeded(refinedTriangles, true, newLines);
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        IList<ITriangle> trianglesInFirstLay = GetTrianglesInFirstLay(clippedTriangles, cutTriangles, mergeWithBorders);
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        IList<IList<ITriangle>> result = GetTrianglesGroupedByGroups(trianglesInFirstLay);
        _envLogger.FinishStep(healStep);
        return result;
    }

    /// <summary>
    /// Existing-triangle overload: refinement is always off and merge mode is always on. The
    /// triangles are intersected only with existing triangles that are neither ExistingCut nor
    /// ExistingFill. The full existingTriangles list is still used for attribute classification and
    /// for BuildBorderedSurface. The outer step of 9 matches its nine stage steps.
    /// </summary>
    public IList<IList<ITriangle>> HealSourceTree(
        Document doc,
        IList<ITriangle> newTriangles,
        IList<ITriangle> existingTriangles,
        bool intensitySplitting)
    {
        SetDefaultState(doc);
        EnvStep healStep = _envLogger.StartNewStep(9);
        IList<IRevitLine> allLines = GetAllLinesFromTrianglesAndLines(newTriangles, new List<EnvLine>(), intensitySplitting);
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        IList<SurfaceLoop> loops = GetSurfaceLoops(allLines, false);
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        ResolveLoops(loops);
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        IList<SurfaceLoop> loopsToTriangulate = GetLoopsToTriangulate(loops);
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        IList<ITriangle> triangles = BuildTriangles(loopsToTriangulate);
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        IList<ITriangle> refinedTriangles = RefineTriangles(triangles, false);
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        List<ExcavationType> excludedTypes = new List<ExcavationType>
        {
            ExcavationType.ExistingCut,
            ExcavationType.ExistingFill
        };
        List<ITriangle> notExistingTriangles = existingTriangles
            .Where(x => !excludedTypes.Contains(x.ExcavationType))
            .ToList();
        IList<ITriangle> intersectedTriangles = IntersectTriangles(refinedTriangles, notExistingTriangles);
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        TransferAttributes(intersectedTriangles, existingTriangles);
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        IList<ITriangle> trianglesInFirstLay = GetTrianglesInFirstLay(intersectedTriangles, existingTriangles, true);
        if (IsOperationAborted()) return new List<IList<ITriangle>>();
        IList<IList<ITriangle>> result = GetTrianglesGroupedByGroups(trianglesInFirstLay);
        _envLogger.FinishStep(healStep);
        return result;
    }

    /// <summary>
    /// Passes both lists to the filter's ClassifyTriangles; the result list is not replaced, so any
    /// effect is on the triangle objects.
    /// </summary>
    private void TransferAttributes(IList<ITriangle> triangles, IList<ITriangle> sourceTriangles)
    {
        EnvStep step = _envLogger.StartNewStep(1);
        _triangleFilter.ClassifyTriangles(doc, triangles, sourceTriangles);
        _envLogger.FinishStep(step);
    }
}
