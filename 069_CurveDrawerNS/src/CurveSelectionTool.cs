/// <summary>
/// Curve tool built from Revit selection, document and application handles plus settings stores,
/// pointer input, point conversion, visibility, view navigation and element placement services.
/// Only the jig curve and the curve endpoints are mutable; every other field is readonly and set
/// once. It holds both CurveProvider and CurveProvider2.
/// </summary>
internal sealed class CurveSelectionTool : CurveToolBase
{
    private Autodesk.Revit.DB.Curve jigCurve;
    private readonly Autodesk.Revit.UI.Selection.Selection selection;
    private readonly ICurveSettings curveSettings;
    private readonly Autodesk.Revit.DB.Document revitDocument;
    private readonly Autodesk.Revit.UI.UIApplication uiApplication;
    private CurveEndpoints curveEndpoints;
    private readonly CurveSettingsStore curveSettingsStore;
    private readonly ClickPointHandler clickPointHandler;
    private readonly CurveProvider2 curveProvider2;
    private readonly CurveProvider curveProvider;
    private readonly IPointConverter pointConverter;
    private readonly IAppSettingsService appSettingsService;
    private readonly IPointerInput pointerInput;
    private readonly ICurveElementStore curveElementStore;
    private readonly IElementPlacer elementPlacer;
    private readonly CurveDrawerNS.Entities.Common.ViewNavigatorNS.IViewNavigator viewNavigator;
    private readonly IVisibilityController visibilityController;
}
