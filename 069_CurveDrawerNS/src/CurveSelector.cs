/*
 * Curve tool that holds a selection, a document and readonly services for settings, filters,
 * clicks, pointer input, curve elements and localization. Only the curve and the settings object
 * are writable after construction.
 */
#region Namespaces

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.Data;

#endregion

internal sealed class CurveSelector : CurveToolBase
{
   private readonly UIApplication _uiApplication;
   /// <summary>
   /// Nullable, so no curve is held until one is assigned.
   /// </summary>
   private Curve? _curve;
   private readonly Autodesk.Revit.UI.Selection.Selection _selection;
   private readonly Document _document;
   private readonly ISelectionFilterFactory _selectionFilterFactory;
   private readonly CurveSettingsStore _curveSettingsStore;
   private readonly CurveProvider2 _curveProvider2;
   private readonly ICurveSettings _curveSettings;
   private readonly ClickPointHandler _clickPointHandler;
   private readonly CurveProvider _curveElementManager;
   private readonly IPointConverter _viewManager;
   private readonly IAppSettingsService _appSettingsService;
   private readonly IPointerInput _pointerInput;
   private readonly ICurveElementStore _curveElementStore;
   private readonly ILocalizer _localizer;
   private CurveSettings _settings;
}
