using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Pick filter for the middle point of an arc between two points: every hovered point (moves under
/// 1 mm are skipped) rebuilds the arc through the start point, it and the end point and hands it to
/// the listeners; the filter only drives the preview and never refuses a pick.
/// </summary>
internal sealed class TwoPointsDrawer : ISelectionFilter
{
    private readonly XYZ _startPoint;
    private readonly XYZ _endPoint;
    private XYZ _lastPoint;
    private Action<IList<Curve>, double?> _curvesChanged;

    public TwoPointsDrawer(UIApplication uiApplication, XYZ startPoint, XYZ endPoint)
    {
        _startPoint = startPoint;
        _endPoint = endPoint;
    }

    public void AddCurvesChanged(Action<IList<Curve>, double?> handler) => _curvesChanged += handler;

    public void RemoveCurvesChanged(Action<IList<Curve>, double?> handler) => _curvesChanged -= handler;

    public bool AllowElement(Element element) => true;

    public bool AllowReference(Reference reference, XYZ position)
    {
        var point = reference.GlobalPoint ?? position;
        if (point is null) return true;
        if (_lastPoint != null && point.DistanceTo(_lastPoint) < 0.0032808398950131233) return true;
        _lastPoint = point;
        Curve arc;
        try
        {
            arc = Arc.Create(_startPoint, _endPoint, point);
        }
        catch (Exception)
        {
            return true;
        }
        _curvesChanged?.Invoke(new List<Curve> { arc }, null);
        return true;
    }
}
