/*
 * Curve tool that combines Revit selection, pointer input, point conversion, view navigation and
 * element placement services with settings stores. Only the curve endpoints, the offset curve list
 * and the offset distance can change after construction.
 */
using System.Collections.Generic;

using DB = Autodesk.Revit.DB;
using UI = Autodesk.Revit.UI;

using CurveDrawerNS.Entities.Common.ViewNavigatorNS;
using CurveDrawerNS.Misc;

internal sealed class CurveOffsetTool : CurveToolBase
{
    private readonly DB.Document revitDocument;
    private readonly UI.Selection.Selection selection;
    private readonly UI.UIApplication uiApplication;
    private readonly ICurveSettings curveSettings;
    /// <summary>
    /// Mutable, unlike the injected services around it.
    /// </summary>
    private CurveEndpoints curveEndpoints;
    private readonly EnvCurveType envCurveType;
    private readonly ClickPointHandler clickPointHandler;
    private IList<DB.Curve> offsetCurves;
    private readonly CurveSettingsStore curveSettingsStore;
    private readonly CurveProvider2 curveProvider2;
    private readonly IAppSettingsService appSettingsService;
    private readonly IPointerInput pointerInput;
    private readonly IPointConverter pointConverter;
    private readonly ICurveElementStore curveElementStore;
    private readonly IElementPlacer elementPlacer;
    private readonly IViewNavigator viewNavigator;
    private readonly IVisibilityController visibilityController;
    /// <summary>
    /// Nullable, so a missing distance is distinct from a zero distance.
    /// </summary>
    private double? offsetDistance;
}
