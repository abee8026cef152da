using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Misc;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Preview filter for point picking: each new hover point rebuilds the preview curves from the
/// reference point, the point on line and the hovered point.
/// </summary>
sealed class CurveSelectionFilter5 : ISelectionFilter
{
    /// <summary>
    /// Previews curves of the type through the two points and the hovered one, in the plane of the
    /// active view's sketch plane; the option bar comes from the drawer's container. Active at once.
    /// </summary>
    public CurveSelectionFilter5(Autodesk.Revit.UI.UIApplication uiApplication, XYZ referencePoint, XYZ pointOnLine, EnvCurveType envCurveType)
    {
        _referencePoint = referencePoint;
        _pointOnLine = pointOnLine;
        _envCurveType = envCurveType;
        var plane = uiApplication.ActiveUIDocument.ActiveGraphicalView.SketchPlane?.GetPlane();
        oT = plane is null ? Transform.Identity : Transform.CreateTranslation(plane.Origin);
        _pluginHost = ServiceLocator.Get<IPluginHost>();
        isActive = true;
    }

    readonly XYZ _referencePoint;
    XYZ prevPoint;
    readonly XYZ _pointOnLine;
    readonly EnvCurveType _envCurveType;
    readonly Transform oT;
    readonly IPluginHost _pluginHost;


    bool isActive = false;
    event Action<IList<Curve>, double?> Selected;

    public void AddCurvesChanged(Action<IList<Curve>, double?> x) => Selected += x;
    public void RemoveCurvesChanged(Action<IList<Curve>, double?> x) => Selected -= x;

    /// <summary>
    /// Elements are only accepted while active; SetBlocked(true) and Block() both make every
    /// element rejected.
    /// </summary>
    public bool AllowElement(Element x) => isActive;
    public bool AllowReference(Reference x, XYZ y)
    {
        var point = x.GlobalPoint;

        // 1 mm in feet
        if (prevPoint != null && prevPoint.DistanceTo(point) < 0.0032808398950131233) return true;

        // Stored before the curves are built, so the next call measures from this point even if
        // building fails.
        prevPoint = point;

        var scale = _pluginHost.GetOffsetValue();

        IList<Curve> curves = new EnvironmentCurveFactory(
                new List<XYZ> { _referencePoint, _pointOnLine, point }
                    .Where(z => z is not null).ToList(),
                _envCurveType, oT, scale, _pluginHost.GetRadiusValue())
            .CreateCurves();

        // Null curves are filtered out before listeners see them; the scale is passed along with
        // the list.
        Selected?.Invoke(curves.Where(z => z is not null).ToList(), scale);

        return true;
    }

    public void Block() => isActive = false;
    public void SetBlocked(bool x) => isActive = !x;
}
