/*
 * Builds or edits a Revit toposolid from a TopographyBuilder and returns its element id, or
 * InvalidElementId when nothing is built. ResolveElementId first stores the active document and
 * whether plural point adding is available. It then creates a new toposolid from the builder's
 * points and curve loops, or, for a valid host toposolid, either edits the host in place or
 * rebuilds it from the builder. Whenever a toposolid results, it is cleaned, marked and filtered
 * in a transaction, then given a further cleaning pass that is kept only if the failure context
 * reports no slab shape editor failure.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class TopoSolidEditor : ElementEditBase, IElementIdResolver
{
    private readonly IValidator _validator;
    private readonly IToposolidEditor _toposolidEditor;
    private readonly ISketchAttacher _sketchAttacher;
    private readonly IFilterProvider _filterProvider;
    private readonly IToposolidMarker _toposolidMarker;
    private readonly IToposolidCleaner _toposolidCleaner;
    /// <summary>
    /// Each use casts this to TransactionSetter and registers a Transaction before Start, and
    /// PreventByreCreateAllCurve later reads its IsSlabShapeEditorFailed flag. The cast throws if
    /// the injected object is not a TransactionSetter.
    /// </summary>
    private readonly FailureContext _failureContext;
    private readonly IFaceCalculator _faceCalculator;
    private readonly ILifecycleHandler _lifecycleHandler;
    private readonly ISolidFactory _solidFactory;
    private readonly ILineWriter _lineWriter;
    private readonly ILineMerger _lineMerger;
    private readonly IToolContext _toolContext;
    private readonly IPointTransformer _pointTransformer;
    private readonly UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS.IRTreeXYZComparer _rTreeXyzComparer;
    private readonly IApiAvailability _apiAvailability;
    private readonly IPointFactory _pointFactory;
    private readonly ISpatialIndexer _spatialIndexer;
    private readonly IContourWriter _contourWriter;

    private Document _doc;
    /// <summary>
    /// Cached once per ResolveElementId call. When true, CanAddPluralPoints returns true without
    /// consulting the tool state or the validator.
    /// </summary>
    private bool _isPluralAdding;

    public TopoSolidEditor(
        IValidator validator, IToposolidEditor toposolidEditor, ISketchAttacher sketchAttacher,
        IFilterProvider filterProvider, IToposolidMarker toposolidMarker, IToposolidCleaner toposolidCleaner,
        FailureContext failureContext, IFaceCalculator faceCalculator, ILifecycleHandler lifecycleHandler,
        ISolidFactory solidFactory, ILineWriter lineWriter, ILineMerger lineMerger,
        IToolContext toolContext, IPointTransformer pointTransformer,
        UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS.IRTreeXYZComparer rTreeXyzComparer,
        IApiAvailability apiAvailability, IPointFactory pointFactory, ISpatialIndexer spatialIndexer,
        IContourWriter contourWriter)
    {
        _validator = validator;
        _toposolidEditor = toposolidEditor;
        _sketchAttacher = sketchAttacher;
        _filterProvider = filterProvider;
        _toposolidMarker = toposolidMarker;
        _toposolidCleaner = toposolidCleaner;
        _failureContext = failureContext;
        _faceCalculator = faceCalculator;
        _lifecycleHandler = lifecycleHandler;
        _solidFactory = solidFactory;
        _lineWriter = lineWriter;
        _lineMerger = lineMerger;
        _toolContext = toolContext;
        _pointTransformer = pointTransformer;
        _rTreeXyzComparer = rTreeXyzComparer;
        _apiAvailability = apiAvailability;
        _pointFactory = pointFactory;
        _spatialIndexer = spatialIndexer;
        _contourWriter = contourWriter;
    }

    public ElementId ResolveElementId(UIApplication uiApp, TopographyBuilder builder)
    {
        try
        {
            Initialize(uiApp);
            return MakeTopography(builder);
        }
        finally
        {
            // Runs on return and on exception alike, so Shutdown happens even when Initialize or
            // the build throws.
            DeactiveProperties();
        }
    }

    private void DeactiveProperties()
    {
        _lifecycleHandler.Shutdown();
    }

    private void FinalizeTopography(Autodesk.Revit.DB.Toposolid topography, TopographyBuilder builder)
    {
        // The order is clean, then mark, then add the filter. Both callers run this inside an
        // open, failure-registered transaction, so the three changes commit together.
        CleanTopography(topography);
        MarkTopography(topography, builder);
        ApplyFilter(topography);
    }

    private void ApplyFilter(Autodesk.Revit.DB.Toposolid topography)
    {
        _filterProvider.AddFilter(topography);
    }

    private void MarkTopography(Autodesk.Revit.DB.Toposolid topography, TopographyBuilder builder)
    {
        _toposolidMarker.MarkToposolid(topography, builder);
    }

    private void CleanTopography(Autodesk.Revit.DB.Toposolid topography)
    {
        _toposolidCleaner.CleanToposolid2(topography);
    }

    private ElementId MakeTopography(TopographyBuilder builder)
    {
        // An invalid id, a missing or invalidated element, or an element that is not a Toposolid
        // each lead to building a new toposolid rather than editing one.
        if (!IsEditableToposolid(builder.GetHostId()))
            return CreateNewTopo(builder);

        return EditHostTopo(builder);
    }

    private ElementId CreateNewTopo(TopographyBuilder builder)
    {
        var topographyId = CreateTopographyWithPoints(builder);
        if (topographyId.Equals(ElementId.InvalidElementId))
            return ElementId.InvalidElementId;

        WipeOutStupidLine(_doc.GetElement(topographyId) as Autodesk.Revit.DB.Toposolid);
        return topographyId;
    }

    private void WipeOutStupidLine(Autodesk.Revit.DB.Toposolid topography)
    {
        if (topography == null) return;
        // The group wraps the cleaning transaction so it can be undone as a unit. Assimilate
        // merges the committed inner transaction into one undo step, and RollBack discards it even
        // though it was committed.
        using var tran = new TransactionGroup(_doc);
        tran.IsFailureHandlingForcedModal = false;
        tran.Start(StringResolver.Lookup2(-1193620424));
        if (PreventByreCreateAllCurve(topography)) tran.Assimilate();
        else tran.RollBack();
    }

    private bool PreventByreCreateAllCurve(Autodesk.Revit.DB.Toposolid topography)
    {
        using var tran = new Transaction(_doc);

        ((TransactionSetter)_failureContext).Set(tran);
        tran.Start(StringResolver.Lookup2(-1193620453));

        _toposolidCleaner.CleanToposolid(topography);

        tran.Commit();
        // The flag is read after Commit because Revit processes a transaction's failures during
        // commit. A true flag makes the caller roll back the whole group.
        return !((TransactionSetter)_failureContext).IsSlabShapeEditorFailed;
    }

    private ElementId CreateTopographyWithPoints(TopographyBuilder builder)
    {
        var topography = CreateTopographyFromBuilder(builder);
        if (topography == null)
            return ElementId.InvalidElementId;

        // The toposolid was already created and committed before this wrapper is made, so the
        // elevation, line and contour steps act on an element that is already in the document.
        var topoElement = _solidFactory.CreateSolid(_doc, topography, false);
        ApplyFaceElevations(topoElement, builder);
        ApplyModifiedLines(topoElement, builder);
        WriteContoursIfRequired(builder, topoElement);

        using (var transaction = new Transaction(_doc))
        {
            ((TransactionSetter)_failureContext).Set(transaction);
            transaction.Start(StringResolver.Lookup2(-1193620225));
            FinalizeTopography(topography, builder);
            transaction.Commit();
        }

        return topography.Id;
    }

    private void ApplyModifiedLines(ITopographyElement topoElement, TopographyBuilder builder)
    {
        ((ToposolidSlabEditor)topoElement).ApplyLinesWithCut(builder.GetModifiedLines(), false);
    }

    private void ApplyFaceElevations(ITopographyElement topoElement, TopographyBuilder builder)
    {
        if (!builder.GetFaces().Any())
            return;

        var facePoints = topoElement.Evaluate(topoElement.GetCategoryId());
        if (!facePoints.Any())
            return;

        var elevations = _faceCalculator.CheckFaces(facePoints, builder.GetFaces());
        // elevations is indexed in parallel with facePoints. For example, elevations [5.0, null,
        // 7.5] keep the pairs (5.0, 0) and (7.5, 2), so facePoints[0] and facePoints[2] get
        // heights 5.0 and 7.5 and the middle point is left as it is.
        var computedElevations = elevations.Select((elevation, index) => (elevation, index))
                                           .Where(pair => pair.elevation.HasValue)
                                           .ToList();
        // The calls below only run when computedElevations has items.
        if (CollectionHelper.IsNullOrEmpty(computedElevations))
            return;

        var profilePoints = computedElevations.Select(pair => facePoints[pair.index])
                                              .Select(point => _pointFactory.Create(point))
                                              .ToList();
        var heights = computedElevations.Select(pair => elevations[pair.index].Value).ToList();

        ((ToposolidSlabEditor)topoElement).ApplyElevations(profilePoints.Select(profilePoint => profilePoint.Position).ToList(), heights);
    }

    private Autodesk.Revit.DB.Toposolid CreateTopographyFromBuilder(TopographyBuilder builder)
    {
        // The trimmed points are split in two: those FilterVertexPoints returns against the
        // adjusted loops shape the new toposolid, and the rest are added afterwards as interior
        // points.
        var trimmedPoints = builder.GetTrimmedPoints();
        var builderCurveLoops = builder.GetCurveLoops();
        var curveLoops = AdjustCurveLoops(builderCurveLoops, trimmedPoints);
        var vertexPoints = FilterVertexPoints(trimmedPoints, curveLoops);
        var topography = CreateTopography(vertexPoints, curveLoops);

        // Except uses the default XYZ equality and yields distinct results, so a repeated point is
        // added at most once.
        var remainingPoints = trimmedPoints.Except(vertexPoints).ToList();
        // The AddInteriorPoints call below only runs when remainingPoints has items.
        if (CollectionHelper.IsNullOrEmpty(remainingPoints))
            return topography;

        ((ToposolidSlabEditor)_solidFactory.CreateSolid(_doc, topography, false)).AddInteriorPoints(remainingPoints);
        return topography;
    }

    private Autodesk.Revit.DB.Toposolid CreateTopography(IList<XYZ> vertexPoints, IList<CurveLoop> CurveLoops)
    {
        using var transaction = new Transaction(_doc, StringResolver.Lookup2(-1193620274));

        ((TransactionSetter)_failureContext).Set(transaction);
        transaction.Start();

        // Whatever the editor returns, including null, is returned after commit. A null result
        // makes CreateTopographyWithPoints return InvalidElementId.
        var topography = _toposolidEditor.CreateToposolidFromPoints(_doc, vertexPoints, CurveLoops);
        transaction.Commit();
        return topography;
    }

    private bool AreEquals(XYZ sourcePoint, RTree.RTree<Autodesk.Revit.DB.Curve> rTree)
    {
        // Only curves whose R-tree boxes meet the bounds built around the point with 0.001 are
        // tested. A match then needs the point to equal one of that curve's two endpoints within
        // IsAlmostEqualTo's default tolerance, so a point lying mid-curve gives false.
        var rectangle = _spatialIndexer.CreateBounds(sourcePoint, 0.001);
        return rTree.Intersects(rectangle).Any(curve => IsPointOnCurves(curve, sourcePoint));
    }

    private bool IsPointOnCurves(Autodesk.Revit.DB.Curve source, XYZ compareTargetPoint)
    {
        return Enumerable.Range(0, 2).Select(source.GetEndPoint)
                         .Any(curvePoint => curvePoint.IsAlmostEqualTo(compareTargetPoint));
    }

    private ElementId EditHostTopo(TopographyBuilder builder)
    {
        // With plural adding, the host toposolid is edited in place. Otherwise the builder applies
        // its changes and a new toposolid is built from them.
        if (!CanAddPluralPoints(builder))
            return CreateTopoBySingle(builder);

        return CreateTopoByPlurals(builder);
    }

    private ElementId CreateTopoBySingle(TopographyBuilder builder)
    {
        // Both apply steps must run before HasAnyGeometry, which then decides whether anything is
        // left to build. If nothing is, InvalidElementId is returned and no toposolid is created.
        builder.ApplyTopographyChanges();
        builder.ApplyKindChanges();

        if (!builder.HasAnyGeometry())
            return ElementId.InvalidElementId;

        return CreateNewTopo(builder);
    }

    #region Plural Editting

    private ElementId CreateTopoByPlurals(TopographyBuilder builder)
    {
        var pluralTopo = GetTopography(builder);
        AddWorkingCurvesIfChanged(pluralTopo, builder);
        AttachSketchIfRequired(pluralTopo, builder);
        MergeModifiedLines(pluralTopo, builder);
        WriteContoursIfRequired(builder, pluralTopo);

        // The host is looked up again by id so that finalizing works on the Toposolid element
        // itself rather than on the wrapper.
        var topography = _doc.GetElement(pluralTopo.Id) as Autodesk.Revit.DB.Toposolid;
        FinalizeInTransaction(topography, builder);
        return topography.Id;
    }

    private void WriteContoursIfRequired(TopographyBuilder builder, ITopographyElement topoElement)
    {
        // Proceeds when any one of IsSkipped, HasChanges or HasEdits is true, and skips only when
        // all three are false. AttachSketchIfRequired uses the same test.
        if (!builder.IsSkipped() && !builder.HasChanges() && !builder.HasEdits())
            return;

        _contourWriter.WriteContours(_doc, builder, topoElement, builder.GetWorkingCurves());
    }

    private void MergeModifiedLines(ITopographyElement pluralTopo, TopographyBuilder builder)
    {
        var existingLines = pluralTopo.GetCategoryId();
        var modifiedLines = builder.GetModifiedLines();
        // The lines already on the element are merged with the builder's modified lines and
        // applied with a cut. The element's lines are then read again, and a second merge with the
        // arguments in reverse order gives what goes to ProcessLines.
        var mergedLines = _lineMerger.MergeLines(existingLines, modifiedLines);
        ((ToposolidSlabEditor)pluralTopo).ApplyLinesWithCut(mergedLines, false);

        var appliedLines = pluralTopo.GetCategoryId();
        var remainingLines = _lineMerger.MergeLines(modifiedLines, appliedLines);
        ((ToposolidSlabEditor)pluralTopo).ProcessLines(remainingLines);
    }

    private void FinalizeInTransaction(Autodesk.Revit.DB.Toposolid topography, TopographyBuilder builder)
    {
        if (topography == null)
            return;

        using (var tran = new Transaction(_doc))
        {
            SetTransaction(tran);
            tran.Start(StringResolver.Lookup2(-1193620265));
            FinalizeTopography(topography, builder);
            tran.Commit();
        }

        WipeOutStupidLine(topography);
    }

    private void AttachSketchIfRequired(ITopographyElement pluralTopo, TopographyBuilder builder)
    {
        if (!builder.IsSkipped() && !builder.HasChanges() && !builder.HasEdits())
            return;

        _sketchAttacher.AttachSketch(pluralTopo, builder);
    }

    private void AddWorkingCurvesIfChanged(ITopographyElement pluralTopo, TopographyBuilder builder)
    {
        if (!builder.HasChanges())
            return;

        var curves = builder.GetWorkingCurves();
        // Without working curves, the builder's extra points are turned into a closed chain of
        // lines instead.
        if (!curves.Any())
            curves = CreateCurvesFromPoints(builder.GetExtraPoints());

        pluralTopo.AddPoints(curves);
    }

    #endregion

    private IList<Autodesk.Revit.DB.Curve> CreateCurvesFromPoints(IList<XYZ> points)
    {
        var transformedPoints = _pointTransformer.TransformPoints(_doc, points).Select(point => point).ToList();
        // 0.0032808398950131233 is 1/304.8, one millimetre in Revit's internal feet, used here as
        // the distinctness tolerance for the transformed points.
        var uniqueEndPoints = _rTreeXyzComparer.InitialiseAndDistinct(transformedPoints, 0.0032808398950131233, true);
        return CreateLinearsOrderedCurves(uniqueEndPoints);
    }

    private IList<Autodesk.Revit.DB.Curve> CreateLinearsOrderedCurves(IList<Autodesk.Revit.DB.XYZ> uniqueEndPoints)
    {
        var lineCurves = new List<Autodesk.Revit.DB.Curve>();
        // The last point joins back to the first, closing the loop: points A, B and C give lines
        // A-B, B-C and C-A. An empty list gives no lines. A single point would need a line from
        // the point to itself, which Line.CreateBound rejects.
        for (int index = 0; index < uniqueEndPoints.Count; index++)
        {
            var nextIndex = index == uniqueEndPoints.Count - 1 ? 0 : index + 1;
            var line = Autodesk.Revit.DB.Line.CreateBound(uniqueEndPoints[index], uniqueEndPoints[nextIndex]);
            lineCurves.Add(line);
        }
        return lineCurves;
    }

    private ITopographyElement GetTopography(TopographyBuilder builder)
    {
        var topography = _doc.GetElement(builder.GetHostId()) as Autodesk.Revit.DB.Toposolid;

        return _solidFactory.CreateSolid(_doc, topography, false);
    }

    private bool CanAddPluralPoints(TopographyBuilder builder)
    {
        // Precedence runs as follows: API availability wins first. A tool state other than Auto
        // answers directly, true only for On. Only Auto falls through to the validator.
        if (_isPluralAdding)
            return true;

        if (!_toolContext.GetState().Equals(BoolFlag.Auto))
            return _toolContext.GetState().Equals(BoolFlag.On);

        using (var tran = new Transaction(_doc))
        {
            SetTransaction(tran);
            // The validator runs inside a committed, failure-registered transaction, so any
            // document changes it makes stay in place.
            tran.Start(StringResolver.Lookup2(-1193620991));
            var isValid = _validator.Validate(_doc, builder);
            tran.Commit();
            return isValid;
        }
    }

    private bool IsEditableToposolid(ElementId elementId)
    {
        if (elementId.Equals(ElementId.InvalidElementId))
            return false;

        var element = _doc.GetElement(elementId);
        // The null-conditional check also covers a missing element, since null?.IsValidObject is
        // null and not true.
        if (element?.IsValidObject != true)
            return false;

        return element is Autodesk.Revit.DB.Toposolid;
    }

    private void Initialize(UIApplication a)
    {
        _doc = a.ActiveUIDocument.Document;
        _lifecycleHandler.Initialize();
        _isPluralAdding = _apiAvailability.IsPluralAddingPointsAvailable();
    }

    private void SetTransaction(Transaction tran)
    {
        ((TransactionSetter)_failureContext).Set(tran);
    }
}
