/*
 * Creates or edits a topography surface from a TopographyBuilder inside one transaction and
 * records the builder's data on it. ResolveElementId captures the application and document,
 * applies the builder's changes, and returns InvalidElementId when there is no geometry. Otherwise
 * it opens a transaction with the failure processor attached and gets the surface from the
 * toposurface editor. It then builds a three-point frame from the surface and stores curves,
 * points and base and cut lines transformed through that frame. The transaction is rolled back
 * when no surface results and committed otherwise.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographySurfaceCreator : TopographyBuilderBase, IElementIdResolver
{
    private readonly IToposurfaceEditor _toposurfaceEditor;
    private readonly ISurfaceDataFactory _surfaceDataFactory;
    private readonly ICurveSetStore _curveSetStore;
    private readonly IPointPathBuilder _pointPathBuilder;
    private readonly ITopographyPointSource _pointSource;
    private readonly ISurfaceDataStore _surfaceDataStore;
    private readonly FailureProcessorBase _failureProcessor;
    private readonly ILineWriter _lineWriter;
    private readonly IAdditionalCreasesStorage _additionalCreasesStorage;
    /// <summary>
    /// _doc and _uiApp are set per call by SetApplication and read by the later steps, so they only
    /// hold values once ResolveElementId has started.
    /// </summary>
    private Document _doc;
    private UIApplication _uiApp;

    public TopographySurfaceCreator(
        IToposurfaceEditor toposurfaceEditor,
        ISurfaceDataFactory surfaceDataFactory,
        ICurveSetStore curveSetStore,
        IPointPathBuilder pointPathBuilder,
        ITopographyPointSource pointSource,
        ISurfaceDataStore surfaceDataStore,
        FailureProcessorBase failureProcessor,
        ILineWriter lineWriter,
        IAdditionalCreasesStorage additionalCreasesStorage
        )
    {
        _toposurfaceEditor = toposurfaceEditor;
        _surfaceDataFactory = surfaceDataFactory;
        _curveSetStore = curveSetStore;
        _pointPathBuilder = pointPathBuilder;
        _pointSource = pointSource;
        _surfaceDataStore = surfaceDataStore;
        _failureProcessor = failureProcessor;
        _lineWriter = lineWriter;
        _additionalCreasesStorage = additionalCreasesStorage;
    }

    public ElementId ResolveElementId(UIApplication uiApp, TopographyBuilder builder)
    {
        // This has to come first, because the transaction and FindSurface read the fields it sets.
        SetApplication(uiApp);
        builder.ApplyTopographyChanges();
        if (!builder.HasAnyGeometry())
        {
            return ElementId.InvalidElementId;
        }

        using (var transaction = new Transaction(_doc))
        {
            // The processor is attached before Start, so failures raised during this transaction
            // reach it.
            SetFailureProcessor(transaction);
            transaction.Start(StringResolver.Lookup2(-1193620717));

            var surfaceId = CreateSurface(builder);
            // A missing surface rolls the transaction back, so no partial changes remain in the
            // document.
            if (surfaceId.Equals(ElementId.InvalidElementId))
            {
                transaction.RollBack();
            }
            else
            {
                transaction.Commit();
            }

            return surfaceId;
        }
    }

    private void SetApplication(UIApplication uiApp)
    {
        _doc = uiApp.ActiveUIDocument.Document;
        _uiApp = uiApp;
    }

    private ElementId CreateSurface(TopographyBuilder builder)
    {
        // The frame and all stored data depend on the surface, so nothing is written when none is
        // found.
        var surface = FindSurface(builder);
        if (surface == null)
        {
            return ElementId.InvalidElementId;
        }

        // The frame is built once and shared by every later step, so all stored geometry uses the
        // same transform.
        var frame = CreateFrame(surface);
        StoreCurves(surface, builder.GetWorkingCurves(), frame);
        StorePoints(surface, frame, builder);
        StoreLines(surface, frame, builder);

        return surface.Id;
    }

    private void StoreLines(TopographySurface surface, ThreePointFrame frame, TopographyBuilder builder)
    {
        // Only transformed curves that are Line instances are kept; curves of any other type are
        // dropped before writing.
        var baseLines = builder.GetBaseLines()
            .Select(it => frame.TransformCurve(it))
            .OfType<Line>()
            .ToList();
        _lineWriter.WriteLines(surface, baseLines);

        // Cut lines pass through the same filter but go to the additional-creases storage instead
        // of the line writer.
        var cutLines = builder.GetCutLines()
            .Select(it => frame.TransformCurve(it))
            .OfType<Line>()
            .ToList();
        _additionalCreasesStorage.Save(surface, cutLines);
    }

    private ThreePointFrame CreateFrame(TopographySurface surface)
    {
        return _surfaceDataFactory.CreateSurfaceData(surface);
    }

    private void StoreCurves(TopographySurface surface, IList<Curve> curves, ThreePointFrame frame)
    {
        _curveSetStore.SetCurves(surface, curves, frame);
    }

    private void StorePoints(TopographySurface surface, ThreePointFrame frame, TopographyBuilder builder)
    {
        // Path points are built from the surface's points against the builder's extra points with
        // tolerance 1e-05. The untransformed list is stored alongside its transformed copy.
        var pathPoints = _pointPathBuilder.BuildPath(surface.GetPoints(), builder.GetExtraPoints(), true, 1e-05);
        var transformedPathPoints = pathPoints
            .Select(it => frame.TransformPoint(it))
            .ToList();
        // The arguments are swapped here: the extra points are the primary set, checked against
        // the surface points.
        var transformedExtraPoints = _pointPathBuilder.BuildPath(builder.GetExtraPoints(), surface.GetPoints(), true, 1e-05)
            .Select(it => frame.TransformPoint(it))
            .ToList();

        _pointSource.SetPoints(surface, pathPoints, transformedPathPoints, transformedExtraPoints);
        // The frame itself is stored after the points.
        _surfaceDataStore.SetSurfaceData(surface, frame);
    }

    private TopographySurface FindSurface(TopographyBuilder builder)
    {
        // No edit is attempted when there are no face meshes or when the first one is null.
        if (builder.GetFaceMeshes().FirstOrDefault() == null)
        {
            return null;
        }

        return _toposurfaceEditor.EditSurfaceFromSource(_uiApp, builder);
    }

    /// <summary>
    /// The processor must be a TransactionSetter at run time; otherwise the cast throws
    /// InvalidCastException.
    /// </summary>
    private void SetFailureProcessor(Transaction transaction)
    {
        ((TransactionSetter)_failureProcessor).Set(transaction);
    }
}
