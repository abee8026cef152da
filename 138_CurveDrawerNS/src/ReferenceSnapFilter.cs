/*
 * Revit pick filter that, as references are hovered, rebuilds a preview curve from the fixed start
 * and end points plus the hovered point. It then raises CurvesChanged with those curves and the
 * current value. It accepts every reference, and accepts elements only while _allowElements is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Misc;

internal sealed class ReferenceSnapFilter : ISelectionFilter
{
    private readonly XYZ _startPoint;
    private XYZ _lastPoint;
    private readonly XYZ _endPoint;
    private readonly EnvCurveType _curveType;
    private readonly Transform _transform;
    private readonly ValueProvider _valueProvider;
    private bool _allowElements;

    public event Action<IList<Curve>, double?> CurvesChanged;

    public bool AllowElement(Element x)
    {
        return _allowElements;
    }

    public bool AllowReference(Reference x, XYZ y)
    {
        XYZ point = x.GlobalPoint;
        // A point within 0.0032808398950131233 model units of _lastPoint returns true without a
        // rebuild. For example, a move of 0.002 raises nothing. Because _lastPoint does not move
        // in that case, slow drift is measured from the last rebuilt point.
        if (_lastPoint != null && _lastPoint.DistanceTo(point) < 0.0032808398950131233)
            return true;

        _lastPoint = point;
        double? value = _valueProvider.GetValue();
        // Null points are dropped. With only a start point set, the definition gets two points:
        // the start and the hovered point.
        List<XYZ> points = new List<XYZ> { _startPoint, _endPoint, point }
            .Where(p => p != null)
            .ToList();
        IList<Curve> curves = new CurveDefinition(points, _curveType, _transform, value, _valueProvider.GetSettings()).BuildCurves();
        // Null curves are removed before the event fires, so handlers may receive an empty list.
        List<Curve> validCurves = curves.Where(c => c != null).ToList();
        CurvesChanged?.Invoke(validCurves, value);
        return true;
    }
}
