/*
 * Holds the services an edit tool needs and receives all thirteen of them through its constructor.
 * The constructor stores each argument unchanged in a readonly field and does not check for null.
 * doc, application and uiDoc are not set by the constructor and stay null until they are assigned.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.FamilyInserterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class EditToolController : IApplicationHook
{
    private readonly IEditSessionController editSessionController;
    private readonly IFamilyInserter familyInserter;
    private readonly ISettingsValues settingsValues;
    private readonly ISketchEditor sketchEditor;
    private readonly ISegmentEditor segmentEditor;
    /// <summary>
    /// EventService and ElementCache are concrete types, so this controller depends on those exact
    /// classes rather than on interfaces.
    /// </summary>
    private readonly EventService eventService;
    private readonly IFilterMatcher filterMatcher;
    private readonly IViewChangeManager viewChangeManager;
    private readonly IWindowHost windowHost;
    private readonly ElementCache elementCache;
    private readonly IActionBinder actionBinder;
    private readonly IVisibilityController visibilityController;
    private readonly ISelectionFilterFactory selectionFilterFactory;
    /// <summary>
    /// These three fields are not readonly, unlike the injected services, so they can be assigned
    /// after construction. The constructor leaves them null.
    /// </summary>
    private Document doc;
    private UIApplication application;
    private UIDocument uiDoc;
    /// <summary>
    /// Parameters follow the field order above one to one. A null argument is stored as it is and
    /// only fails when that service is first used.
    /// </summary>
    public EditToolController(IEditSessionController editSessionController, IFamilyInserter familyInserter, ISettingsValues settingsValues, ISketchEditor sketchEditor, ISegmentEditor segmentEditor, EventService eventService, IFilterMatcher filterMatcher, IViewChangeManager viewChangeManager, IWindowHost windowHost, ElementCache elementCache, IActionBinder actionBinder, IVisibilityController visibilityController, ISelectionFilterFactory selectionFilterFactory)
    {
        this.editSessionController = editSessionController;
        this.familyInserter = familyInserter;
        this.settingsValues = settingsValues;
        this.sketchEditor = sketchEditor;
        this.segmentEditor = segmentEditor;
        this.eventService = eventService;
        this.filterMatcher = filterMatcher;
        this.viewChangeManager = viewChangeManager;
        this.windowHost = windowHost;
        this.elementCache = elementCache;
        this.actionBinder = actionBinder;
        this.visibilityController = visibilityController;
        this.selectionFilterFactory = selectionFilterFactory;
    }
}
