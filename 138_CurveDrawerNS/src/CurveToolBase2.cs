/*
 * Base class for curve tools. It holds helpers for settings, caching, command routing, picking,
 * values, geometry, sketching, transactions, mode control, settings storage and view navigation.
 * Subclasses can reach only five fields: the application, the document, isActive, the command
 * handler and the drawer. The rest are private.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;

internal class CurveToolBase2
{
    private readonly CurveSettingsProvider settingsProvider;
    private readonly ElementCache elementCache;
    private readonly CommandRouter commandRouter;
    private readonly PointPicker pointPicker;
    private readonly ValueProvider valueProvider;
    private readonly GeometryHelper geometryHelper;
    private readonly SketchDrawer sketchDrawer;
    private readonly TransactionRunner transactionRunner;
    private readonly ModeController modeController;
    protected UIApplication uiApplication;
    private Autodesk.Revit.UI.Selection.Selection selection;
    protected Document document;
    private UIDocument uiDocument;
    /// <summary>
    /// A protected flag that subclasses can both read and set, since it is not readonly.
    /// </summary>
    protected bool isActive;
    protected readonly CommandHandler commandHandler;
    private readonly CurveEventSource curveEventSource;
    private readonly SettingsStore2 settingsStore;
    private readonly SketchStateBase sketchState;
    private readonly IViewNavigator viewNavigator;
    protected readonly SketchCommandBase drawer;
}
