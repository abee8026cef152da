/*
 * Turns groups of triangles into one surface element per group inside a single tracked
 * transaction. If the tracker reports no ids and every group produced an element, those elements
 * are returned as they are. Otherwise the removal service is asked to remove the tracked ids. On
 * success, the groups whose element is missing or tracked are selected, the tracked elements are
 * deleted, and the surface runner builds those groups again; the rebuilt elements come first,
 * followed by the kept ones. Initialize must run first, because the document, application and
 * tolerance fields feed every later step.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class SurfaceCreator : SurfaceCreatorBase, ISurfaceBuilder
{
    private readonly ISettingsAccessor settingsAccessor;
    private readonly ISurfaceBuilder2 surfaceBuilder;
    private readonly INewLogger logger;
    private readonly IElementTracker elementTracker;
    private readonly ISurfaceRunner surfaceRunner;
    private readonly IElementRemoval elementRemoval;
    private readonly GeometryHelper geometryHelper;
    private readonly ILineSource lineSource;
    private readonly IReleasable releasable;
    /// <summary>
    /// Set by Initialize, so it is null until BuildSurfaceElements has run.
    /// </summary>
    private Document document;
    private UIApplication uiApplication;
    /// <summary>
    /// Only passed on to the surface runner during a rebuild.
    /// </summary>
    private double tolerance;

    public SurfaceCreator(ISettingsAccessor settingsAccessor, ISurfaceBuilder2 surfaceBuilder, INewLogger logger,
        IElementTracker elementTracker, ISurfaceRunner surfaceRunner, IElementRemoval elementRemoval,
        GeometryHelper geometryHelper, ILineSource lineSource, IReleasable releasable)
    {
        this.settingsAccessor = settingsAccessor;
        this.surfaceBuilder = surfaceBuilder;
        this.logger = logger;
        this.elementTracker = elementTracker;
        this.surfaceRunner = surfaceRunner;
        this.elementRemoval = elementRemoval;
        this.geometryHelper = geometryHelper;
        this.lineSource = lineSource;
        this.releasable = releasable;
    }

    public IList<Element> BuildSurfaceElements(UIApplication uiApp, IList<IList<ITriangle>> triangleGroups,
        double tolerance, SelectionResult selectionResult, SurfaceSelection selection)
    {
        Initialize(uiApp, tolerance);
        IList<Element> elements = CreateElements(selectionResult, triangleGroups);
        // Example: 3 groups give 3 non-null elements, and with nothing tracked they are returned
        // directly.
        if (IsComplete(elements))
        {
            return elements;
        }

        // A null for any group, or any tracked id, leads here.
        return RebuildTracked(elements, triangleGroups, selectionResult, selection);
    }

    private IList<(IList<IRevitLine>, IList<ITriangle>)> MatchLoopsToTriangles(IList<SurfaceLoop> loops,
        IList<IList<ITriangle>> triangleGroups)
    {
        var result = new List<(IList<IRevitLine>, IList<ITriangle>)>();
        var matchedSurfaces = new HashSet<SurfaceLoop>();
        foreach (IList<ITriangle> group in triangleGroups)
        {
            // Each group must hold at least one triangle, since its first triangle's Center is
            // read and projected to elevation zero.
            var targetPoint = new GeometryHelpers().EnvPointWithElevation(group.FirstOrDefault().Center, 0d);
            SurfaceLoop loop = loops
                .Where(l => !matchedSurfaces.Contains(l))
                .FirstOrDefault(l => l.Contains(targetPoint));
            if (loop != null)
            {
                matchedSurfaces.Add(loop);
                result.Add((loop.GetAllLines(), group));
            }
        }

        return result;
    }

    private IList<SurfaceLoop> CreateSurfaceLoops(IList<IList<IRevitLine>> lineLoops)
    {
        // Each SurfaceLoop is bound to the current document, so this needs Initialize to have run.
        List<SurfaceLoop> loops = lineLoops.Select(CreateSurfaceLoop).ToList();
        return geometryHelper.ResolveConnections(document, loops);
    }

    public SelectionResult GetSurfaceContext(UIApplication uiApp)
    {
        return GetSelectionResult(uiApp);
    }

    private IList<IList<IRevitLine>> GetClosedLoops(IList<IList<ITriangle>> triangleGroups)
    {
        return triangleGroups.SelectMany(group => GetTriangleLoops(group)).ToList();
    }

    private IList<IList<IRevitLine>> GetTriangleLoops(IList<ITriangle> triangles)
    {
        // Only the line of each edge-triangle pair is used; the triangle is discarded.
        List<IRevitLine> lines = lineSource.GetEdgeTrianglePairs(triangles).Select(t => t.Item1).ToList();
        return new GeometryHelpers().ChainLines(lines).Where(IsClosedLoop).ToList();
    }

    private bool IsClosedLoop(IList<IRevitLine> lines)
    {
        // Closed means at least 3 lines, with the first line's start within 0.0001 of the last
        // line's end. A triangle's three chained edges pass, while two lines never do.
        return lines.Count > 2 &&
               lines.FirstOrDefault().GetEndPoint(0).DistanceTo(lines.LastOrDefault().GetEndPoint(1)) < 0.0001;
    }

    private IList<Element> RebuildTracked(IList<Element> elements, IList<IList<ITriangle>> triangleGroups,
        SelectionResult selectionResult, SurfaceSelection selection)
    {
        // If removal fails, the first-pass elements are returned unchanged, including any nulls
        // and tracked elements.
        if (!TryRemoveTracked())
        {
            return elements;
        }

        // Groups are chosen against the first-pass elements before anything is deleted.
        IList<IList<ITriangle>> trackedGroups = SelectTrackedTriangles(triangleGroups, elements);
        DeleteTracked();
        IList<Element> rebuilt = RunBuilder(trackedGroups, selectionResult, selection);
        IList<Element> kept = KeepUntracked(elements);
        // Rebuilt elements come before kept ones, so the output order no longer follows
        // triangleGroups.
        return rebuilt.Concat(kept).ToList();
    }

    private IList<Element> KeepUntracked(IList<Element> elements)
    {
        IList<ElementId> trackedIds = elementTracker.GetTrackedIds();
        // Null entries from failed groups are dropped here.
        return elements.Where(e => e != null && !trackedIds.Contains(e.Id)).ToList();
    }

    private IList<Element> RunBuilder(IList<IList<ITriangle>> triangleGroups, SelectionResult selectionResult,
        SurfaceSelection selection)
    {
        // The runner must also implement ISurfaceBuilder, or this cast throws.
        return ((ISurfaceBuilder)surfaceRunner).BuildSurfaceElements(uiApplication, triangleGroups, tolerance,
            selectionResult, selection);
    }

    private IList<IList<ITriangle>> SelectTrackedTriangles(IList<IList<ITriangle>> triangleGroups,
        IList<Element> elements)
    {
        IList<ElementId> allIds = elementTracker.GetTrackedIds();
        // Example: elements [A, null, C] with only C tracked give indexes 1 and 2, so groups 1 and
        // 2 are rebuilt.
        List<int> newIndexes = elements
            .Select((element, index) => (element: element, index: index))
            .Where(t => t.element == null || allIds.Contains(t.element.Id))
            .Select(t => t.index)
            .ToList();
        return triangleGroups.Where((group, index) => newIndexes.Contains(index)).ToList();
    }

    private void DeleteTracked()
    {
        IList<ElementId> ids = elementTracker.GetTrackedIds();
        // With nothing tracked, no transaction is opened.
        if (!ids.Any())
        {
            return;
        }

        using (var transaction = new Transaction(document))
        {
            // The deletion runs in its own transaction, committed at once.
            transaction.Start(ResourceStrings.bct(81269488));
            document.Delete(ids);
            transaction.Commit();
        }
    }

    private bool TryRemoveTracked()
    {
        logger.StopTimer();
        bool removed = elementRemoval.TryRemove(document, elementTracker.GetTrackedIds());
        logger.ContinueTimer();
        return removed;
    }

    private bool IsComplete(IList<Element> elements)
    {
        // Any tracked id makes the result incomplete even when every element exists; with none
        // tracked, a single null is enough to make it incomplete.
        if (!elementTracker.GetTrackedIds().Any())
        {
            return elements.All(e => e != null);
        }

        return false;
    }

    private IList<Element> CreateElements(SelectionResult selectionResult, IList<IList<ITriangle>> triangleGroups)
    {
        using (var transaction = new Transaction(document))
        {
            // The tracker receives the transaction before it starts; the ids it later reports
            // drive IsComplete and the rebuild.
            elementTracker.Track(transaction);
            transaction.Start(ResourceStrings.bct(81269447));
            IList<Element> elements = CreateSurfaceElements(selectionResult, triangleGroups);
            transaction.Commit();
            return elements;
        }
    }

    /// <summary>One element per triangle group, in the groups' order.</summary>
    private IList<Element> CreateSurfaceElements(SelectionResult selectionResult, IList<IList<ITriangle>> triangleGroups)
    {
        // A group whose CreateSurface returns null keeps a null entry, which keeps indexes aligned
        // for SelectTrackedTriangles.
        return triangleGroups.Select(triangles => CreateElement(triangles, selectionResult)).ToList();
    }

    private bool TryRelease()
    {
        return releasable.Release();
    }

    private Element CreateElement(IList<ITriangle> triangles, SelectionResult selectionResult)
    {
        return surfaceBuilder.CreateSurface(document, selectionResult, triangles);
    }

    private SelectionResult GetSelectionResult(UIApplication uiApp)
    {
        return settingsAccessor.GetProvider(uiApp);
    }

    private void Initialize(UIApplication uiApp, double tolerance)
    {
        uiApplication = uiApp;
        // This needs an active UI document; with none open, ActiveUIDocument is null and this line
        // throws.
        document = uiApp.ActiveUIDocument.Document;
        this.tolerance = tolerance;
    }

    private SurfaceLoop CreateSurfaceLoop(IList<IRevitLine> lines)
    {
        return new SurfaceLoop(document, lines);
    }
}
