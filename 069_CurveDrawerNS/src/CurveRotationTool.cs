/*
 * Curve tool whose only mutable state is one curve and its endpoints. Every other field is a
 * readonly service: selection, settings and their store, click and pointer input, app settings,
 * point conversion, curve elements, view navigation, element placement and visibility control. C#
 * only allows readonly fields to be assigned in a constructor, so these services stay fixed for
 * the tool's lifetime, while the curve and endpoints can change.
 */
#region Namespaces

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;
using CurveDrawerNS.Misc;

#endregion

internal sealed class CurveRotationTool : CurveToolBase
{
   private Curve _curve;
   private CurveEndpoints _endpoints;
   private readonly Autodesk.Revit.UI.Selection.Selection _selection;
   private readonly ICurveSettings _curveSettings;
   private readonly UIApplication _uiApplication;
   private readonly EnvCurveType _curveType;
   private readonly CurveSettingsStore _curveSettingsStore;
   private readonly ClickPointHandler _clickPointHandler;
   private readonly IPointerInput _pointerInput;
   private readonly IAppSettingsService _appSettingsService;
   private readonly IPointConverter _pointConverter;
   private readonly CurveProvider2 _curveProvider2;
   private readonly ICurveElementStore _curveElementStore;
   private readonly IViewNavigator _viewNavigator;
   private readonly Document _document;
   private readonly IElementPlacer _elementPlacer;
   private readonly IVisibilityController _visibilityController;
}
