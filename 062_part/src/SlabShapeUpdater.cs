/*
 * Applies a mesh of triangle groups to a Toposolid's slab shape, or hands the work to
 * surfaceCalculator. FindCuttingElements first calls Initialize, which stores the UI application,
 * document and minDistance in fields that every later helper reads. After that it returns the
 * toposolid when TryApplyMesh succeeds, or nothing when the filter rejects it, and otherwise
 * delegates. EnvTriangleMeshToToposolidEnv edits in a fixed order: it writes points, writes
 * matched creases, updates vertices, then removes creases. It logs most of these steps as separate
 * logger steps.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own global classes, with 177's: other parts hold global classes of the same names

internal sealed partial class SlabShapeUpdater : UpdaterBase, ISurfaceUpdater
{
    private readonly TransactionHandler transactionHandler;
    private readonly IPointMerger pointMerger;
    private readonly IBoundaryExtractor boundaryExtractor;
    private readonly IPointConverter pointConverter;
    private readonly SlabShapeWriter slabShapeWriter;
    private readonly ElementStore elementStore;
    private readonly CreaseMatcher creaseMatcher;
    private readonly ToposolidFilter toposolidFilter;
    private readonly SurfaceCalculator surfaceCalculator;
    private readonly INewLogger logger;
    private readonly ResultFactory resultFactory;
    private UIApplication uiApplication;
    private Document document;
    private double minDistance;

    public SlabShapeUpdater(
        TransactionHandler transactionHandler,
        IPointMerger pointMerger,
        IBoundaryExtractor boundaryExtractor,
        IPointConverter pointConverter,
        SlabShapeWriter slabShapeWriter,
        ElementStore elementStore,
        CreaseMatcher creaseMatcher,
        ToposolidFilter toposolidFilter,
        SurfaceCalculator surfaceCalculator,
        INewLogger logger,
        ResultFactory resultFactory)
    {
        this.transactionHandler = transactionHandler;
        this.pointMerger = pointMerger;
        this.boundaryExtractor = boundaryExtractor;
        this.pointConverter = pointConverter;
        this.slabShapeWriter = slabShapeWriter;
        this.elementStore = elementStore;
        this.creaseMatcher = creaseMatcher;
        this.toposolidFilter = toposolidFilter;
        this.surfaceCalculator = surfaceCalculator;
        this.logger = logger;
        this.resultFactory = resultFactory;
    }

    public IList<Element> FindCuttingElements(
        UIApplication uiApp,
        IList<IList<ITriangle>> envTriangleMesh,
        double minDist,
        ISurfaceSettings compatibilityChecker,
        ToposolidContext settings)
    {
        // An empty mesh returns before Initialize runs, so the fields keep whatever an earlier
        // call left in them.
        if (!envTriangleMesh.Any())
        {
            return new List<Element>();
        }

        Initialize(uiApp, minDist);
        // The as cast yields null when the id resolves to a non-Toposolid element or to nothing,
        // and that case returns an empty list.
        Toposolid toposolid = document.GetElement(settings.GetToposolidId()) as Toposolid;
        if (toposolid == null)
        {
            return new List<Element>();
        }

        // TryApplyMesh is tried before the filter check, so a successful apply returns the
        // toposolid even if PassesFilter would reject it.
        if (TryApplyMesh(toposolid, envTriangleMesh))
        {
            return new List<Element> { toposolid };
        }

        if (!PassesFilter(toposolid))
        {
            return new List<Element>();
        }

        return CalculateElements(envTriangleMesh, compatibilityChecker, settings);
    }

    private IList<Element> CalculateElements(
        IList<IList<ITriangle>> mesh,
        ISurfaceSettings compatibilityChecker,
        ToposolidContext settings)
    {
        // A new settings object from resultFactory is what gets passed on, and a failed one yields
        // an empty list instead of a delegated call.
        ISurfaceSettings result = resultFactory.Create(uiApplication);
        if (!result.IsSucceed)
        {
            return new List<Element>();
        }

        // The cast calls surfaceCalculator through the ISurfaceUpdater interface, with the fields
        // set by Initialize.
        return ((ISurfaceUpdater) surfaceCalculator).FindCuttingElements(uiApplication, mesh, minDistance, result, settings);
    }

    private bool PassesFilter(Toposolid toposolid)
    {
        return toposolidFilter.CanModify(document, new List<ElementId> { toposolid.Id });
    }

    private void EnvTriangleMeshToToposolidEnv(
        Toposolid toposolid,
        IList<IList<ITriangle>> mesh)
    {
        // Points and lines are gathered from the mesh before the editor is opened; both use
        // pointMerger and boundaryExtractor, which depend on the current document.
        IList<XYZ> allPoints = GetAllPoints(mesh);
        IList<Line> allLines = GetAllLines(mesh);
        using (SlabShapeEditor slabShapeEditor = toposolid.GetSlabShapeEditor())
        {
            // The editor is enabled and regenerated before anything is written, so that later
            // reads of creases and vertices see the enabled shape.
            EnsureEnabled(slabShapeEditor);
            PrepareToposolid(toposolid);
            WritePoints(allPoints);
            IList<SlabShapeCrease> list = GetMatchingCreases(slabShapeEditor, allLines);
            // The lines of the matched creases are captured before WriteCreases runs, and later
            // they join the mesh lines in the set given to RemoveCreases.
            List<Line> all = list.Select(SlabShapeCreaseToLine)
                .ToList();
            WriteCreases(list);
            UpdateVertices(slabShapeEditor, allPoints);
            List<Line> source2 = allLines.Concat(all)
                .ToList();
            RemoveCreases(slabShapeEditor, source2);
        }
    }

    private void PrepareToposolid(Toposolid toposolid)
    {
        slabShapeWriter.Write(toposolid, minDistance);
    }

    private void EnsureEnabled(SlabShapeEditor editor)
    {
        if (!editor.IsEnabled)
        {
            editor.Enable();
            document.Regenerate();
        }
    }

    private void WriteCreases(IList<SlabShapeCrease> lines)
    {
        var envStep = logger.StartNewStep(1, null);
        slabShapeWriter.Write(lines);
        logger.FinishStep(envStep);
    }

    private IList<SlabShapeCrease> GetMatchingCreases(
        SlabShapeEditor editor,
        IList<Line> linesToCreate)
    {
        IList<SlabShapeCrease> elements = GetCreases(editor);
        // Each crease is keyed by a fresh bound line rebuilt from its curve; lookups below match
        // by IsAlmostEqualTo, not by key equality.
        var linesAndElements = elements.ToDictionary
                                    (
                                        SlabShapeCreaseToLine
                                        , _ => _
                                    );
        List<Line> source = linesAndElements.Select(_ => _.Key)
            .ToList();
        // First throws if a line returned by FindMissing almost-equals none of the existing crease
        // lines.
        return creaseMatcher.FindMissing(linesToCreate, source)
            .Select
            (
                _ => linesAndElements.First
                                     (
                                         linesAndElementsKeyValuePair =>
                                             linesAndElementsKeyValuePair.Key.IsAlmostEqualTo(_)
                                     )
                                     .Value
            )
            .ToList();
    }

    /// <summary>
    /// The result is a bound line through the curve's two endpoints, so any curve becomes the
    /// straight chord between them.
    /// </summary>
    private Line SlabShapeCreaseToLine(Curve curve)
    {
        return Line.CreateBound(curve.GetEndPoint(0), curve.GetEndPoint(1));
    }

    private void RemoveCreases(SlabShapeEditor editor, IList<Line> linesToRemove)
    {
        var envStep = logger.StartNewStep(1, null);
        // Only creases whose curve is a Line take part; others are dropped by OfType.
        IEnumerable<Line> source = GetCreases(editor).Select(_ => _.Curve)
            .OfType<Line>();
        IList<Line> topoSolidLines = source.ToList();
        IList<Line> list2 = creaseMatcher.FindMissing(topoSolidLines, linesToRemove);
        slabShapeWriter.Write(list2);
        // Regenerating after the write makes the removed creases show up in the document before
        // the step ends.
        document.Regenerate();
        logger.FinishStep(envStep);
    }

    private IList<SlabShapeCrease> GetCreases(SlabShapeEditor editor)
    {
        // Only creases whose CreaseType is 0 are used, both when matching and when removing.
        return editor.SlabShapeCreases.Cast<SlabShapeCrease>()
            .Where(_ => _.CreaseType == 0)
            .ToList();
    }

    private void WritePoints(IList<XYZ> points)
    {
        var envStep = logger.StartNewStep(1, null);
        slabShapeWriter.Write(points);
        logger.FinishStep(envStep);
    }

    private void UpdateVertices(SlabShapeEditor editor, IList<XYZ> points)
    {
        var envStep = logger.StartNewStep(1, null);
        IList<SlabShapeVertex> slabShapeVertices = GetVertices(editor);
        var pointAndSlabShapeVertices = slabShapeVertices.ToDictionary(_ => _.Position, _ => _);
        var existingPoints = pointAndSlabShapeVertices.Select(_ => _.Key)
            .ToList();
        IList<SlabShapeVertex> list = GetMatchingVertices(existingPoints, points, pointAndSlabShapeVertices);
        WriteVertices(list);
        // Order matters: matched vertices are written first, then missing points are added, and
        // pointsToAdd is then excluded from the removal set.
        IList<XYZ> pointsToAdd = pointConverter.GetMissingPoints(existingPoints, points, true, minDistance);
        AddPoints(pointsToAdd);

        IList<XYZ> pointsToRemove = GetPointsToRemove(existingPoints, points, pointsToAdd);
        UpdateVertexElevations(pointsToRemove, existingPoints, pointAndSlabShapeVertices);

        logger.FinishStep(envStep);
    }

    private void WriteVertices(IList<SlabShapeVertex> vertices)
    {
        slabShapeWriter.Write(vertices);
    }

    private IList<SlabShapeVertex> GetMatchingVertices(
        IList<XYZ> existingPoints,
        IList<XYZ> points,
        Dictionary<XYZ, SlabShapeVertex> pointAndSlabShapeVertices)
    {
        // The argument order is the reverse of the call that finds points to add; each returned
        // point maps back to its vertex by near-equality, and First throws if none matches.
        return pointConverter.GetMissingPoints(points, existingPoints, true, minDistance)
            .Select
                (
                    _ => pointAndSlabShapeVertices.First
                                                      (
                                                          keyValuePair
                                                              => keyValuePair.Key
                                                                  .IsAlmostEqualTo(_)
                                                      )
                                                  .Value
                )
            .ToList();
    }

    private void UpdateVertexElevations(
        IList<XYZ> pointsToRemove,
        IList<XYZ> existingPoints,
        Dictionary<XYZ, SlabShapeVertex> pointAndSlabShapeVertices)
    {
        List<double> elevations = new List<double>();
        List<XYZ> points = new List<XYZ>();
        // Each existing vertex position is keyed by its EnvPoint, so the lookup below works only
        // when Merge returns one of these keys.
        Dictionary<EnvPoint, XYZ> envPointAndPoints = existingPoints.ToDictionary
            (
                _ => _.ToEnvPoint()
                , _ => _
            );
        // The return value is discarded; this merge of existing points runs before the per-point
        // merges in the loop.
        pointMerger.Merge(envPointAndPoints.Select(_ => _.Key)
                    .ToList(), minDistance, true);
        foreach (var point in pointsToRemove)
        {
            EnvPoint closestPoint = pointMerger.Merge(point.ToEnvPoint(), minDistance);
            // A point is skipped when no closest point is found or when it lies within minDistance
            // of one. For example, with minDistance 0.1, a point 0.05 away is skipped, while a
            // point 0.3 away makes the closest vertex take that point's Z.
            if (closestPoint == null || closestPoint.DistanceTo(point.ToEnvPoint()) < minDistance)
            {
                continue;
            }

            points.Add(envPointAndPoints[closestPoint]);
            elevations.Add(point.Z);
        }

        // Vertices and elevations are added in the same loop, so they stay paired by index when
        // written.
        IList<SlabShapeVertex> list2
            = points.Select(_ => pointAndSlabShapeVertices[_])
                .ToList();
        slabShapeWriter.Write(list2, elevations);
    }

    private IList<XYZ> GetPointsToRemove(
        IList<XYZ> existingPoints,
        IList<XYZ> points,
        IList<XYZ> pointsToAdd)
    {
        // This call passes false where the others pass true; points already queued for adding are
        // then removed by Except.
        return pointConverter.GetMissingPoints(existingPoints, points, false, minDistance)
            .Except(pointsToAdd)
            .ToList();
    }

    private void AddPoints(IList<XYZ> pointsToAdd)
    {
        slabShapeWriter.AddPoints(pointsToAdd);
    }

    private IList<SlabShapeVertex> GetVertices(SlabShapeEditor editor)
    {
        return editor.SlabShapeVertices.Cast<SlabShapeVertex>()
            .ToList();
    }

    private IList<Line> GetAllLines(IList<IList<ITriangle>> mesh)
    {
        return mesh.SelectMany(_ => GetTriangleLines(_))
            .ToList();
    }

    private IList<XYZ> GetAllPoints(IList<IList<ITriangle>> mesh)
    {
        // Duplicate points from shared triangle corners are first dropped with a HashSet and then
        // merged with a fixed 1e-05 tolerance, not minDistance.
        return pointMerger.Merge
                   (
                       mesh.SelectMany(_ => _.SelectMany(triangle => triangle.GetPoints()))
                           .ToHashSet()
                           .ToList()
                       , 1e-05
                       , true
                      )
                 .Select(_ => _.ToXYZ())
                 .ToList();
    }

    private void HandleTransaction(Transaction t)
    {
        transactionHandler.Handle(t);
    }

    /// <summary>
    /// Must run before any helper that reads document, uiApplication or minDistance.
    /// </summary>
    private void Initialize(UIApplication uiApp, double minDist)
    {
        uiApplication = uiApp;
        document = uiApp.ActiveUIDocument.Document;
        minDistance = minDist;
    }

    public ISurfaceSettings CreateUpdateResult(UIApplication uiApp)
    {
        // Success is returned whatever uiApp is.
        return ISurfaceSettings.Success();
    }

    /// <summary>
    /// This overload lets SlabShapeCrease be used as a method group in the crease selects and the
    /// dictionary key selector.
    /// </summary>
    private Line SlabShapeCreaseToLine(SlabShapeCrease cut)
    {
        return SlabShapeCreaseToLine(cut.Curve);
    }

    private IEnumerable<Line> GetTriangleLines(IList<ITriangle> t)
    {
        // Uses the document stored by Initialize.
        return boundaryExtractor.ExtractLines(document, t);
    }
}
