/*
 * Reference sink whose state is entirely readonly. The document, UI application, selection, event
 * args and modify type are fixed at construction, together with settings and their store, the
 * curve loop, curve stores and providers, and the selection filter factory. The same holds for
 * pointer input, point conversion, stage control, view navigation, preview rendering, curve
 * element storage, element placement, visibility and localization. C# only allows readonly fields
 * to be assigned in a constructor, so working with another document or modify type needs a new
 * instance.
 */
#region Namespaces

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;
using CurveDrawerNS.Misc;

#endregion

internal sealed class ModifyCurveTool : IReferenceSink
{
   private readonly ICurveSettings _curveSettings;
   private readonly CurveProvider2 _curveProvider2;
   private readonly CurveSettingsStore _curveSettingsStore;
   private readonly ISelectionFilterFactory _selectionFilterFactory;
   private readonly CurveLoopBase _curveLoop;
   private readonly Document _document;
   private readonly UIApplication _uiApplication;
   private readonly ModifyType _modifyType;
   private readonly Autodesk.Revit.UI.Selection.Selection _selection;
   private readonly CurveEventArgs _curveEventArgs;
   private readonly CurveStore _curveStore;
   private readonly CurveProvider _curveProvider;
   private readonly IAppSettingsService _appSettingsService;
   private readonly IPointConverter _pointConverter;
   private readonly IPointerInput _pointerInput;
   private readonly IStageController _stageController;
   private readonly IViewNavigator _viewNavigator;
   private readonly IPreviewRenderer _previewRenderer;
   private readonly ICurveElementStore _curveElementStore;
   private readonly IElementPlacer _elementPlacer;
   private readonly IVisibilityController _visibilityController;
   private readonly ILocalizer _localizer;
}
