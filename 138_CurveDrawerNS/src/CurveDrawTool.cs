/*
 * Declares a sealed CurveToolBase subclass that holds the Revit application, document and
 * selection, along with the sketch state, sketch drawer, point picker, geometry helper, command
 * router, value provider, curve events, sketch command, view navigator and settings store.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;
using CurveDrawerNS.Misc;

internal sealed class CurveDrawTool : CurveToolBase
    {
        private readonly UIApplication _uiapp;
        private readonly Autodesk.Revit.UI.Selection.Selection _selection;
        private readonly SketchStateBase _sketchState;
        /// <summary>
        /// Only _endpoints and _currentCurve are writable, so these two can change after
        /// construction.
        /// </summary>
        private CurveEndpoints _endpoints;
        private readonly SketchDrawer _sketchDrawer;
        private Curve _currentCurve;
        /// <summary>
        /// The curve type and its settings are read-only and fixed once the tool exists.
        /// </summary>
        private readonly EnvCurveType _curveType;
        private readonly CurveTypeSettings _curveTypeSettings;
        private readonly GeometryHelper _geometryHelper;
        private readonly PointPicker _pointPicker;
        private readonly CommandRouter _commandRouter;
        private readonly ValueProvider _valueProvider;
        private readonly CurveEventSource _curveEvents;
        private readonly SketchCommandBase _sketchCommand;
        private readonly IViewNavigator _viewNavigator;
        private readonly SettingsStore2 _settingsStore;
        private readonly Document _doc;
    }
