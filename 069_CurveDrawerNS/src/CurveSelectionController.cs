/*
 * Curve tool whose mutable state is the guide line, the endpoints and the selected curve. Its
 * readonly collaborators are the document, selection, curve settings and store, both curve
 * providers, point conversion, app settings, pointer input, the element store and placer, view
 * navigation and visibility control.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;
using Selection = Autodesk.Revit.UI.Selection.Selection;

internal sealed class CurveSelectionController : CurveToolBase
{
	private Line guideLine;

	private readonly Selection selection;

	private readonly Document document;

	private readonly UIApplication uiApplication;

	private readonly ICurveSettings curveSettings;

	private CurveEndpoints curveEndpoints;

	private readonly CurveSettingsStore settingsStore;

	private readonly CurveProvider2 curveProvider2;

	private Curve selectedCurve;

	private readonly CurveProvider curveProvider;

	private readonly IPointConverter pointConverter;

	private readonly IAppSettingsService appSettings;

	private readonly IPointerInput pointerInput;

	private readonly ICurveElementStore curveElementStore;

	private readonly IElementPlacer elementPlacer;

	private readonly IViewNavigator viewNavigator;

	private readonly IVisibilityController visibilityController;
}
