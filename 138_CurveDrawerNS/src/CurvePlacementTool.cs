/*
 * Curve placement tool derived from CurvePlacementToolBase. It receives its eleven helpers through
 * the constructor and keeps them in readonly fields. The Revit document, selection, application
 * and UI document fields are neither readonly nor set by the constructor.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;

internal sealed class CurvePlacementTool : CurvePlacementToolBase
{
    private readonly CurveSettingsProvider settingsProvider;
    private readonly GeometryHelper geometryHelper;
    private readonly SketchDrawer sketchDrawer;
    private readonly ElementCache elementCache;
    private readonly PickContext pickContext;
    private readonly PointPicker pointPicker;
    private readonly IViewNavigator viewNavigator;
    private readonly DrawingRules drawingRules;
    private readonly TransactionRunner transactionRunner;
    private readonly ValueProvider valueProvider;
    private readonly CurveEventSource curveEventSource;
    /// <summary>
    /// These four Revit handles can be changed and start as null. They must be assigned before any
    /// code dereferences them.
    /// </summary>
    private Document document;
    private Autodesk.Revit.UI.Selection.Selection selection;
    private UIApplication uiApplication;
    private UIDocument uiDocument;

    /// <summary>
    /// Each argument is stored as given, in the same order as the fields, with no null checks.
    /// </summary>
    public CurvePlacementTool(CurveSettingsProvider settingsProvider, GeometryHelper geometryHelper,
        SketchDrawer sketchDrawer, ElementCache elementCache, PickContext pickContext,
        PointPicker pointPicker, IViewNavigator viewNavigator, DrawingRules drawingRules,
        TransactionRunner transactionRunner, ValueProvider valueProvider, CurveEventSource curveEventSource)
    {
        this.settingsProvider = settingsProvider;
        this.geometryHelper = geometryHelper;
        this.sketchDrawer = sketchDrawer;
        this.elementCache = elementCache;
        this.pickContext = pickContext;
        this.pointPicker = pointPicker;
        this.viewNavigator = viewNavigator;
        this.drawingRules = drawingRules;
        this.transactionRunner = transactionRunner;
        this.valueProvider = valueProvider;
        this.curveEventSource = curveEventSource;
    }
}
