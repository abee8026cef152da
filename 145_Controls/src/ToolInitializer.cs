using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Collects the eleven collaborators that tool start-up uses. These cover selection filtering,
/// settings, segment and sketch editing, events, filter matching, reference processing, view-change
/// handling, the window host, the element cache and action binding. Each is passed to the
/// constructor and stored read-only in its own field. The UI document and document fields stay null
/// until assigned.
/// </summary>
internal sealed class ToolInitializer : IFlagPairProvider
{
    readonly ISelectionFilterFactory selectionFilterFactory;
    readonly ISettingsValues settings;
    readonly ISegmentEditor segmentEditor;
    readonly EventService eventService;
    readonly IFilterMatcher filterMatcher;
    readonly IReferenceProcessor referenceProcessor;
    /// <summary>
    /// Refers to the view-change manager interface by its full namespace path rather than a short
    /// name.
    /// </summary>
    readonly UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS.IViewChangeManager viewChangeManager;
    readonly IWindowHost windowHost;
    readonly ElementCache elementCache;
    readonly ISketchEditor sketchEditor;
    readonly IActionBinder actionBinder;
    UIDocument uiDocument;
    Document document;

    /// <summary>
    /// Only stores references; it checks none for null and calls none of them, so a missing service
    /// surfaces only when a later member uses it.
    /// </summary>
    public ToolInitializer(ISelectionFilterFactory filterFactory, ISettingsValues settingsValues, ISegmentEditor editor, EventService events, IFilterMatcher matcher, IReferenceProcessor processor, UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS.IViewChangeManager changeManager, IWindowHost host, ElementCache cache, ISketchEditor sketch, IActionBinder binder) : base()
    {
        selectionFilterFactory = filterFactory;
        settings = settingsValues;
        segmentEditor = editor;
        eventService = events;
        filterMatcher = matcher;
        referenceProcessor = processor;
        viewChangeManager = changeManager;
        windowHost = host;
        elementCache = cache;
        sketchEditor = sketch;
        actionBinder = binder;
    }
}
