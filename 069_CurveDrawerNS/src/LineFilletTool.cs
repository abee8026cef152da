/*
 * Curve tool holding a base curve plus Revit selection, a selection filter factory, settings,
 * pointer input, point conversion, visibility and localization services. Only the base curve can
 * change after construction.
 */
using System.Windows;

using DBUI = Autodesk.Revit.UI;
using DB = Autodesk.Revit.DB;

internal sealed class LineFilletTool : CurveToolBase
{
    private readonly DBUI.UIApplication uiApplication;
    /// <summary>
    /// Not readonly, unlike every other field here, and null until assigned.
    /// </summary>
    private DB.Curve baseCurve;
    private readonly DBUI.Selection.Selection selection;
    private readonly DB.Document revitDocument;
    private readonly ISelectionFilterFactory selectionFilterFactory;
    private readonly CurveSettingsStore curveSettingsStore;
    private readonly CurveProvider2 curveProvider2;
    private readonly ICurveSettings curveSettings;
    private readonly ClickPointHandler clickPointHandler;
    private readonly CurveProvider curveProvider;
    private readonly IPointConverter pointConverter;
    private readonly IAppSettingsService appSettingsService;
    private readonly IPointerInput pointerInput;
    private readonly ICurveElementStore curveElementStore;
    private readonly IVisibilityController visibilityController;
    private readonly ILocalizer localizer;
}
