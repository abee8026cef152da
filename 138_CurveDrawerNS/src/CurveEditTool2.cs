/*
 * Declares a sealed CurveToolBase subclass with much the same collaborators as the drawing tool:
 * the Revit application, document and selection, plus sketch, picking, geometry, command and
 * navigation helpers. In place of a curve type and type settings, it adds an element cache and a
 * line field.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;

internal sealed class CurveEditTool2 : CurveToolBase
    {
        /// <summary>
        /// This field, _endpoints and _currentCurve are the only writable fields. All the rest are
        /// read-only.
        /// </summary>
        private Line _lineForPlane;
        private readonly Autodesk.Revit.UI.Selection.Selection _selection;
        private readonly Document _doc;
        private readonly UIApplication _uiapp;
        private readonly SketchStateBase _sketchState;
        private CurveEndpoints _endpoints;
        private readonly SketchDrawer _sketchDrawer;
        private readonly ValueProvider _valueProvider;
        private Curve _currentCurve;
        private readonly ElementCache _elementCache;
        private readonly GeometryHelper _geometryHelper;
        private readonly CommandRouter _commandRouter;
        private readonly PointPicker _pointPicker;
        private readonly CurveEventSource _curveEvents;
        private readonly SketchCommandBase _sketchCommand;
        private readonly IViewNavigator _viewNavigator;
        private readonly SettingsStore2 _settingsStore;
    }
