/*
 * Turns a surface selection into Revit elements made of triangles. CollectElements first stores
 * the active document and UI application, then wraps each selected element, plus the surface
 * element when one is set, with a context. The surface element is marked not excluding and all
 * others as excluding. The element processor turns these into hosted triangle sets. The surface
 * batch builds triangle lists from them, and a builder chosen by the factory for this selection
 * creates the elements. An empty result from processing or a released run returns an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class SurfaceTriangulationService : IElementCollector
{
    private readonly ISurfaceBuilderBatch surfaceBuilderBatch;
    private readonly ElementProcessorBase elementProcessor;
    private readonly INewLogger logger;
    private readonly IBuilderFactory builderFactory;
    private readonly ILineResolver lineResolver;
    private readonly IReleasable releasable;
    private readonly IElementSelectionFilter selectionFilter;
    /// <summary>
    /// Set by InitializeFields on each CollectElements call, so the instance keeps the document and
    /// app of the last call.
    /// </summary>
    private Document _doc;
    private UIApplication _uiapp;

    public SurfaceTriangulationService(ISurfaceBuilderBatch surfaceBuilderBatch,
        ElementProcessorBase elementProcessor, INewLogger logger,
        IBuilderFactory builderFactory, ILineResolver lineResolver,
        IReleasable releasable, IElementSelectionFilter selectionFilter)
    {
        this.surfaceBuilderBatch = surfaceBuilderBatch;
        this.elementProcessor = elementProcessor;
        this.logger = logger;
        this.builderFactory = builderFactory;
        this.lineResolver = lineResolver;
        this.releasable = releasable;
        this.selectionFilter = selectionFilter;
    }

    /// <summary>
    /// InitializeFields must run first, since later steps read _doc and _uiapp.
    /// </summary>
    public IList<Element> CollectElements(SurfaceSelection holesAndSettings, SelectionResult accData)
    {
        InitializeFields(holesAndSettings.GetUiApplication());

        var baseLines = GetNotExcludedLines(holesAndSettings);

        var triangleSets = GetHostedTriangleSets(baseLines);

        // An empty list of sets returns early, before the batch is asked to build anything.
        if (!triangleSets.Any()) return new List<Element>();

        // This check sits after processing and before building, so a released run creates no
        // elements.
        if (ScriptIsTerminated()) return new List<Element>();

        return GetTriangles(triangleSets, holesAndSettings, accData);
    }

    /// <summary>
    /// The surfaces' triangles, built by the batch, made into elements by the selection's surface builder (points
    /// closer than the global tolerance taken as one).
    /// </summary>
    private IList<Element> GetTriangles(IList<HostedTriangleSet> triangleSets, SurfaceSelection holesAndSettings, SelectionResult accData)
    {
        var triangleLists = GetTriangle2dListList(triangleSets, holesAndSettings, accData);
        return CreateSurfaceBuilder(holesAndSettings)
            .BuildSurfaceElements(_uiapp, triangleLists, ResultingSurfaceIoC.Services.Common.GlobalTolerance.Value, accData, holesAndSettings);
    }

    private bool ScriptIsTerminated()
    {
        return releasable.IsReleased();
    }

    private IList<ElementWithContext> GetNotExcludedLines(SurfaceSelection holesAndSettings)
    {
        var lineDatas = new List<ElementWithContext>();

        IEnumerable<Element> elements;
        // When a surface is set, its element is appended after the selection; if it is also in the
        // selection, it is wrapped twice.
        if (holesAndSettings.GetSurfaceId() != ElementId.InvalidElementId)
            elements = holesAndSettings.GetElements().Append(_doc.GetElement(holesAndSettings.GetSurfaceId()));
        else
            elements = holesAndSettings.GetElements();

        foreach (Element element in elements)
        {
            DocumentContext excludingType = GetExcludingType(element, holesAndSettings);

            lineDatas.Add(new ElementWithContext(element, excludingType));
        }

        return lineDatas;
    }

    private DocumentContext GetExcludingType(Element x, SurfaceSelection holesAndSettings)
    {
        // Matching is by id alone: any element whose id equals the surface id is NotExcluding, and
        // every other is ExcludingByPlanner. With no surface set, ids are compared with
        // InvalidElementId.
        if (x.Id == holesAndSettings.GetSurfaceId())
            return DocumentContext.NotExcluding;

        return DocumentContext.ExcludingByPlanner;
    }

    private ISurfaceBuilder CreateSurfaceBuilder(SurfaceSelection holesAndSettings)
    {
        // A new builder is requested on each call, so its type can follow the settings of the
        // current selection.
        return builderFactory.CreateBuilder(holesAndSettings);
    }

    private IList<IList<ITriangle>> GetTriangle2dListList(IList<HostedTriangleSet> triangleSets, SurfaceSelection holesAndSettings, SelectionResult accData)
    {
        return surfaceBuilderBatch.BuildSurfaces(holesAndSettings, triangleSets, accData);
    }

    private IList<HostedTriangleSet> GetHostedTriangleSets(IList<ElementWithContext> lines)
    {
        return elementProcessor.Process(_doc, lines);
    }

    private void InitializeFields(UIApplication holesAndSettingsUIApp)
    {
        _doc = holesAndSettingsUIApp.ActiveUIDocument.Document;
        _uiapp = holesAndSettingsUIApp;
    }
}
