/*
 * Reference sink that collects Revit selection, pointer input, overlay, dimension, command and
 * navigation services together with curve sources, stores and settings around one document.
 */
using DB = Autodesk.Revit.DB;
using UI = Autodesk.Revit.UI;
using Selection = Autodesk.Revit.UI.Selection;

internal sealed class SelectionFilterHost : IReferenceSink
{
    private readonly UI.UIApplication uiApplication;
    private readonly CurveProvider2 curveProvider2;
    private readonly Selection.Selection selection;
    private readonly OverlayFactory overlayFactory;
    private readonly ISelectionFilterFactory selectionFilterFactory;
    private readonly CommandRunner commandRunner;
    private readonly CurveSource curveSource;
    private readonly DimensionService dimensionService;
    private readonly IPointerInput pointerInput;
    /// <summary>
    /// The only mutable field: a flag that can be switched after construction, unlike the readonly
    /// services.
    /// </summary>
    private bool isOnlyPickingAxisLineAllowed;
    private readonly ICurveSettings curveSettings;
    private readonly IStageController stageController;
    private readonly UI.UIDocument uiDocument;
    private readonly DB.Document revitDocument;
    private readonly CurveProvider curveProvider;
    private readonly NavigationCommands navigationCommands;
    private readonly CurveStore curveStore;
    private readonly ICurveElementStore curveElementStore;
    /// <summary>
    /// Held as the base type EmptyCommandBase, so any subclass can be supplied.
    /// </summary>
    private readonly EmptyCommandBase emptyCommand;
    private readonly IAppSettingsService appSettingsService;
    private readonly ILocalizer localizer;
}
