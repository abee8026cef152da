/*
 * Gathers the twelve collaborators an app handler uses to insert sketches, all passed in through
 * the constructor and fixed afterwards. Some of them are types shown alongside it: the
 * EventService parameter can be a LineFamilyInsertionWorkflow, and the IActionBinder parameter can
 * be a CurveDrawerCommand. The document, UI document and UI application are nullable and are not
 * set by the constructor.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.FamilyInserterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SketchInsertionCommand: IAppHandler
{
    private readonly IDataSource _getCurveOnPlaneManager;
    private readonly ISegmentEditor _getSlabShapeEditorManager;
    private readonly IFamilyInserter _familyInserter;
    private readonly ISketchEditor _moveCurveOnPlaneManager;
    private readonly ISettingsValues _inspectCurve;
    /// <summary>
    /// EventService is a class, not an interface; LineFamilyInsertionWorkflow derives from it and
    /// so can be passed here.
    /// </summary>
    private readonly EventService _sketch;
    private readonly IFilterMatcher _getCurveArrayManager;
    private readonly IViewChangeManager _getBackViewManager;
    private readonly IWindowHost _rotateCS;
    private readonly ElementCache _searchNewOrUpdatedElements;
    /// <summary>
    /// CurveDrawerCommand implements IActionBinder, so an instance of it fits this field.
    /// </summary>
    private readonly IActionBinder _updatePriorityLine;
    private readonly ISelectionFilterFactory _updateHorizontalFlexListCurve;
    /// <summary>
    /// These start as null and the constructor does not assign them, so any use must check for null
    /// or assign them first.
    /// </summary>
    private Document? _document;
    private UIDocument? _uiDocument;
    private UIApplication? _uiApplication;

    /// <summary>
    /// Stores all twelve dependencies exactly as given, with no null checks, so a null argument
    /// surfaces only when that field is used.
    /// </summary>
    public SketchInsertionCommand(IDataSource getCurveOnPlaneManager, ISegmentEditor getSlabShapeEditorManager, IFamilyInserter familyInserter, ISketchEditor moveCurveOnPlaneManager, ISettingsValues inspectCurve, EventService sketch, IFilterMatcher getCurveArrayManager, IViewChangeManager getBackViewManager, IWindowHost rotateCS, ElementCache searchNewOrUpdatedElements, IActionBinder updatePriorityLine, ISelectionFilterFactory updateHorizontalFlexListCurve)
    {
        _getCurveOnPlaneManager = getCurveOnPlaneManager;
        _getSlabShapeEditorManager = getSlabShapeEditorManager;
        _familyInserter = familyInserter;
        _moveCurveOnPlaneManager = moveCurveOnPlaneManager;
        _inspectCurve = inspectCurve;
        _sketch = sketch;
        _getCurveArrayManager = getCurveArrayManager;
        _getBackViewManager = getBackViewManager;
        _rotateCS = rotateCS;
        _searchNewOrUpdatedElements = searchNewOrUpdatedElements;
        _updatePriorityLine = updatePriorityLine;
        _updateHorizontalFlexListCurve = updateHorizontalFlexListCurve;
    }
}
