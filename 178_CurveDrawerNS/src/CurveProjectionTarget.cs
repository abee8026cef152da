using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Projects points onto a single curve; the curve length is used as its measure.
/// </summary>
internal sealed class CurveProjectionTarget : ReflectionCandidate
{
    private readonly Curve _curve;

    public CurveProjectionTarget(Curve curve)
    {
        SetMeasure(curve.Length);
        SetGeometry(curve);
        _curve = curve;
        SetIndex(2);
    }

    public override XYZ ProjectPoint(XYZ point)
    {
        try
        {
            return _curve.Project(point).XYZPoint;
        }
        catch
        {
            return null;
        }
    }

    public override IList<Curve> GetCurves()
    {
       return new List<Curve>
       {
           _curve
       };
    }
}
