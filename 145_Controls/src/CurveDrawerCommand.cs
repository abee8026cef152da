/*
 * Holds what a curve-drawing action binder works with. Four services are passed in through the
 * constructor and never change. The Revit application, the document and six helpers are nullable
 * fields that the constructor does not set.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.PublicClassesNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CurveDrawerCommand: IActionBinder
{
    private readonly IVisibilityController _iSelectionSeachFilter;
    private readonly ISelectionFilterController _selectionFilterController;
    private readonly IViewSynchronizer _viewSynchronizeManager;
    private readonly ISegmentEditor _getSlabShapeEditorManager;
    /// <summary>
    /// These nullable fields start as null and are not assigned by the constructor, so any code
    /// that reads them must allow for null until they are set.
    /// </summary>
    private UIApplication? _uiApplication;
    private Document? _document;
    private IElementProcessor? _sketch;
    private IInnerLineStyler? _moveCurveOnPlaneManager;
    private IWindowHost? _rotateCS;
    private EventService? _getFirstOrLastPoint;
    private CurveDrawerManager? _curveDrawerManager;
    private ISettingsValues? _inspectCurve;

    /// <summary>
    /// Stores the four injected services as given, without null checks or other work.
    /// </summary>
    public CurveDrawerCommand(IVisibilityController iSelectionSeachFilter, ISelectionFilterController selectionFilterController, IViewSynchronizer viewSynchronizeManager, ISegmentEditor getSlabShapeEditorManager)
    {
        _iSelectionSeachFilter = iSelectionSeachFilter;
        _selectionFilterController = selectionFilterController;
        _viewSynchronizeManager = viewSynchronizeManager;
        _getSlabShapeEditorManager = getSlabShapeEditorManager;
    }
}
