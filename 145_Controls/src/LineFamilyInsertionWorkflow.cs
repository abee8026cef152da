/*
 * Carries the services and per-run state for inserting line families as an EventService subclass.
 * Nine services are injected and stay fixed. The document, UI document, element ids, sketch
 * curves, wrapped points and two sketch ids are nullable per-run state that the constructor leaves
 * unset.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Controls;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class LineFamilyInsertionWorkflow: EventService
{
    private readonly ISketchEditor _moveCurveOnPlaneManager;
    private readonly IViewNavigator _viewNavigator;
    private readonly IWindowHost _getShortestCurve;
    private readonly IElementHighlighter _settingsReader;
    /// <summary>
    /// This is a concrete ElementCache rather than an interface, so callers must supply that exact
    /// type or a subclass.
    /// </summary>
    private readonly ElementCache _searchNewOrUpdatedElements;
    private readonly IInnerLineStyler _traceStarter;
    private readonly IFilterProvider _horizontifyCurve;
    private readonly IInterfaceManager _interfaceManager;
    private readonly IVisibilityController _iSelectionSeachFilter;
    /// <summary>
    /// Per-run state starts as null and is not set by the constructor, so code that reads it must
    /// allow for null.
    /// </summary>
    private IHandlerExecutor? _handlerExecutor;
    private Document? _document;
    private UIDocument? _uiDocument;
    /// <summary>
    /// Element ids are kept as long values, not as Revit ElementId objects.
    /// </summary>
    private List<long>? _elementIds;
    private List<TopoKind>? _sketchCurves;
    private List<ITopoElementWrapper>? _points;
    /// <summary>
    /// There are two separate string ids: one for the sketch and one for its corner sketch.
    /// </summary>
    private string? _sketchId;
    private string? _cornerSketchId;

    /// <summary>
    /// Stores each of the nine services unchanged; no argument is checked for null.
    /// </summary>
    public LineFamilyInsertionWorkflow(ISketchEditor moveCurveOnPlaneManager, IViewNavigator viewNavigator, IWindowHost getShortestCurve, IElementHighlighter settingsReader, ElementCache searchNewOrUpdatedElements, IInnerLineStyler traceStarter, IFilterProvider horizontifyCurve, IInterfaceManager interfaceManager, IVisibilityController iSelectionSeachFilter)
    {
        _moveCurveOnPlaneManager = moveCurveOnPlaneManager;
        _viewNavigator = viewNavigator;
        _getShortestCurve = getShortestCurve;
        _settingsReader = settingsReader;
        _searchNewOrUpdatedElements = searchNewOrUpdatedElements;
        _traceStarter = traceStarter;
        _horizontifyCurve = horizontifyCurve;
        _interfaceManager = interfaceManager;
        _iSelectionSeachFilter = iSelectionSeachFilter;
    }
}
