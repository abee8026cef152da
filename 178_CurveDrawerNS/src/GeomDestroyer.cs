using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Misc;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Pick filter for a curve through several points: the points picked so far and the hovered one
/// (moves under 1 mm are skipped) give the preview curve of the curve type, handed to the
/// listeners; AddPoint keeps a picked point.
/// </summary>
internal sealed class GeomDestroyer : ISelectionFilter
{
    private readonly Document _document;
    private readonly EnvCurveType _curveType;
    private readonly IList<XYZ> _points = new List<XYZ>();
    private XYZ _lastPoint;
    private Action<IList<Curve>, double?> _curvesChanged;

    public GeomDestroyer(UIApplication uiApplication, EnvCurveType curveType)
    {
        _document = uiApplication.ActiveUIDocument.Document;
        _curveType = curveType;
    }

    public void AddCurvesChanged(Action<IList<Curve>, double?> handler) => _curvesChanged += handler;

    public void RemoveCurvesChanged(Action<IList<Curve>, double?> handler) => _curvesChanged -= handler;

    public void AddPoint(XYZ point) => _points.Add(point);

    public IList<XYZ> GetPoints() => _points;

    public bool AllowElement(Element element) => true;

    public bool AllowReference(Reference reference, XYZ position)
    {
        var point = reference.GlobalPoint ?? position;
        if (point is null) return true;
        if (_lastPoint != null && point.DistanceTo(_lastPoint) < 0.0032808398950131233) return true;
        _lastPoint = point;
        var curves = new EnvironmentCurveFactory(_points.Append(point).ToList(), _curveType, Transform.Identity, null, null)
            .CreateCurves()
            .Where(x => x != null)
            .ToList();
        _curvesChanged?.Invoke(curves, null);
        return true;
    }
}
