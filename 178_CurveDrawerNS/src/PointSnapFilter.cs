using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Misc;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Pick filter for the second point of a curve: every hovered point rebuilds the preview curve of
/// the curve type from the first point to it (moves under 1 mm are skipped) and hands it to the
/// listeners; every element and point may be picked.
/// </summary>
internal sealed class PointSnapFilter : ISelectionFilter
{
    private readonly XYZ _startPoint;
    private readonly EnvCurveType _curveType;
    private readonly Transform _transform;
    private readonly IPluginHost _pluginHost;
    private XYZ _lastPoint;
    private Action<IList<Curve>, double?> _curvesChanged;

    public PointSnapFilter(UIApplication uiApplication, XYZ startPoint, EnvCurveType curveType)
    {
        _startPoint = startPoint;
        _curveType = curveType;
        var view = uiApplication.ActiveUIDocument.ActiveGraphicalView;
        _transform = view.SketchPlane?.GetPlane() is Plane plane
            ? Transform.CreateTranslation(plane.Origin)
            : Transform.Identity;
        _pluginHost = ServiceLocator.Get<IPluginHost>();
    }

    public void AddCurvesChanged(Action<IList<Curve>, double?> handler) => _curvesChanged += handler;

    public void RemoveCurvesChanged(Action<IList<Curve>, double?> handler) => _curvesChanged -= handler;

    public bool AllowElement(Element element) => true;

    public bool AllowReference(Reference reference, XYZ position)
    {
        var point = reference.GlobalPoint ?? position;
        if (point is null) return true;
        if (_lastPoint != null && _lastPoint.DistanceTo(point) < 0.0032808398950131233) return true;
        _lastPoint = point;
        var offset = _pluginHost.GetOffsetValue();
        var curves = new EnvironmentCurveFactory(new List<XYZ> { _startPoint, point }, _curveType, _transform, offset, null)
            .CreateCurves()
            .Where(x => x != null)
            .ToList();
        _curvesChanged?.Invoke(curves, offset);
        return true;
    }
}
