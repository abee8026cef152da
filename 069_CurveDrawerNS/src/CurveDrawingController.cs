/*
 * Implements IReferenceSink and holds a read-only set of collaborators: the Revit UI application,
 * document and selection, two curve providers, pointer input, a point converter and the curve
 * settings stores. It also holds element and curve stores, app settings, navigation commands and
 * the stage, placement, view-navigation and visibility services.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;

internal sealed class CurveDrawingController: IReferenceSink
{
	private readonly UIApplication _uiApplication;

	private readonly CurveProvider _curveProvider;

	private readonly Autodesk.Revit.UI.Selection.Selection _selection;

	private readonly IPointerInput _pointerInput;

	private readonly CurveProvider2 _curveProvider2;

	private readonly IPointConverter _pointConverter;

	private readonly CurveSettingsStore _curveSettingsStore;

	private readonly ICurveSettings _curveSettings;

	private readonly Document _document;

	private readonly ICurveElementStore _curveElementStore;

	private readonly CurveStore _curveStore;

	private readonly IAppSettingsService _appSettingsService;

	private readonly NavigationCommands _navigationCommands;

	private readonly IStageController _stageController;

	private readonly IElementPlacer _elementPlacer;

	private readonly IViewNavigator _viewNavigator;

	private readonly IVisibilityController _visibilityController;
}
