/*
 * Holds the sixteen collaborators a tool run uses. Beyond the services ToolInitializer also keeps,
 * it adds a scale setter, a plane processor, a view navigator, an element resolver, a document
 * handler, a tool host and a visibility controller. ToolInitializer's filter matcher and reference
 * processor are absent here. Every collaborator is injected through the constructor and stored
 * read-only.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ToolRunner : IFlagQuery
{
    readonly ISelectionFilterFactory selectionFilterFactory;
    readonly ISegmentEditor segmentEditor;
    readonly ISettingsValues settings;
    readonly EventService eventService;
    /// <summary>
    /// The scale setter, plane processor, view navigator and visibility controller sit together
    /// here, giving the runner view-level control that ToolInitializer does not hold.
    /// </summary>
    readonly IScaleSetter scaleSetter;
    readonly IPlaneProcessor planeProcessor;
    readonly UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS.IViewChangeManager viewChangeManager;
    readonly IWindowHost windowHost;
    readonly UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS.IViewNavigator viewNavigator;
    readonly ISketchEditor sketchEditor;
    readonly ElementCache elementCache;
    readonly IActionBinder actionBinder;
    readonly ElementResolver elementResolver;
    readonly IDocumentHandler2 documentHandler;
    readonly IToolHost toolHost;
    readonly IVisibilityController visibilityController;
    /// <summary>
    /// The only two fields the constructor does not assign and that are not read-only; both start
    /// null.
    /// </summary>
    UIDocument uiDocument;
    Document document;

    /// <summary>
    /// The parameter order does not follow the field order; for example, settingsValues comes
    /// third, after the segment editor. A change to either list must therefore be matched by name,
    /// not by position.
    /// </summary>
    public ToolRunner(ISelectionFilterFactory filterFactory, ISegmentEditor editor, ISettingsValues settingsValues, EventService events, IScaleSetter setter, IPlaneProcessor processor, UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS.IViewChangeManager changeManager, IWindowHost host, UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS.IViewNavigator navigator, ISketchEditor sketch, ElementCache cache, IActionBinder binder, ElementResolver resolver, IDocumentHandler2 handler, IToolHost tools, IVisibilityController controller) : base()
    {
        selectionFilterFactory = filterFactory;
        segmentEditor = editor;
        settings = settingsValues;
        eventService = events;
        scaleSetter = setter;
        planeProcessor = processor;
        viewChangeManager = changeManager;
        windowHost = host;
        viewNavigator = navigator;
        sketchEditor = sketch;
        elementCache = cache;
        actionBinder = binder;
        elementResolver = resolver;
        documentHandler = handler;
        // The parameter named tools supplies the tool host.
        toolHost = tools;
        visibilityController = controller;
    }
}
