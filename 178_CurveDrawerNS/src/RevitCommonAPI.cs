using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Curve comparison: two curves are the same when they are of one kind and their ends (or, for
/// unbound curves, their centres and radii) coincide in either direction.
/// </summary>
internal static class RevitCommonAPI
{
    private const double Tolerance = 1e-06;

    public static bool AreCurvesEqual(Curve first, Curve second)
    {
        if (first is null || second is null || first.GetType() != second.GetType()) return false;
        if (!first.IsBound || !second.IsBound)
        {
            if (first.IsBound != second.IsBound) return false;
            if (first is Arc a1 && second is Arc a2)
                return a1.Center.DistanceTo(a2.Center) < Tolerance && System.Math.Abs(a1.Radius - a2.Radius) < Tolerance;
            if (first is Ellipse e1 && second is Ellipse e2)
                return e1.Center.DistanceTo(e2.Center) < Tolerance && System.Math.Abs(e1.RadiusX - e2.RadiusX) < Tolerance && System.Math.Abs(e1.RadiusY - e2.RadiusY) < Tolerance;
            return false;
        }
        var s1 = first.GetEndPoint(0); var f1 = first.GetEndPoint(1);
        var s2 = second.GetEndPoint(0); var f2 = second.GetEndPoint(1);
        bool ends = (s1.DistanceTo(s2) < Tolerance && f1.DistanceTo(f2) < Tolerance)
            || (s1.DistanceTo(f2) < Tolerance && f1.DistanceTo(s2) < Tolerance);
        if (!ends) return false;
        return first.Evaluate(0.5, true).DistanceTo(second.Evaluate(0.5, true)) < Tolerance;
    }
}
