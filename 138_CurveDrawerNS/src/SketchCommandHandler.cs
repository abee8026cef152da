/*
 * Sketch command handler built on EnvCurveEditorBase that holds read-only references to the Revit
 * application, document and selection, point picking, value and geometry helpers, the sketch
 * drawer and state, curve events, transactions, command routing, drawing rules, mode control, the
 * sketch command, view navigation and stored settings.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;

/// <inheritdoc/>
internal sealed class SketchCommandHandler : EnvCurveEditorBase
{
    private readonly UIApplication application;
    private readonly ElementCache elementCache;
    private readonly Selection selection;
    private readonly PointPicker pointPicker;
    private readonly ValueProvider valueProvider;
    private readonly GeometryHelper geometryHelper;
    private readonly SketchDrawer sketchDrawer;
    private readonly SketchStateBase sketchState;
    private readonly Document document;
    private readonly CurveEventSource curveEvents;
    private readonly TransactionRunner transactionRunner;
    private readonly CommandRouter commandRouter;
    private readonly DrawingRules drawingRules;
    private readonly ModeController modeController;
    private readonly SketchCommandBase sketchCommand;
    private readonly IViewNavigator viewNavigator;
    private readonly SettingsStore2 settingsStore;
}
