/*
 * Keeps seven services for an IFeatureInitializer: a selection filter factory, segment editor,
 * settings values, view manipulator, tool host, filter matcher and app lifecycle. It also has
 * fields for the Revit document, selection, UI document, UI application and a selection result.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SlopeTaskRunner : IFeatureInitializer
{
    private readonly ISelectionFilterFactory filterFactory;
    private readonly ISegmentEditor segmentEditor;
    private readonly ISettingsValues settingsValues;
    private readonly IViewManipulator viewManipulator;
    private readonly IToolHost toolHost;
    private readonly IFilterMatcher filterMatcher;
    private readonly IAppLifecycle appLifecycle;
    /// <summary>
    /// The constructor sets none of these six fields. The document, selection, UI document and UI
    /// application start null, iternal starts false, and selectionResult keeps its default.
    /// </summary>
    private Document _doc;
    private Selection _sel;
    private UIDocument _uiDoc;
    private bool iternal;
    private SelectionResult selectionResult;
    private UIApplication uiApp;
    public SlopeTaskRunner(ISelectionFilterFactory filterFactory, ISegmentEditor segmentEditor, ISettingsValues settingsValues, IViewManipulator viewManipulator, IToolHost toolHost, IFilterMatcher filterMatcher, IAppLifecycle appLifecycle) {
        
        this.filterFactory = filterFactory;
        this.segmentEditor = segmentEditor;
        this.settingsValues = settingsValues;
        this.viewManipulator = viewManipulator;
        this.toolHost = toolHost;
        this.filterMatcher = filterMatcher;
        this.appLifecycle = appLifecycle;
    }


}
