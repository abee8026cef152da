using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Whether a curve closes on itself: an unbound curve (a full circle or ellipse) or a bound one
/// whose ends meet.
/// </summary>
internal static class CurveExtensions
{
    public static bool IsClosedCurve(Curve curve)
    {
        if (!curve.IsBound) return true;
        return curve.GetEndPoint(0).DistanceTo(curve.GetEndPoint(1)) < 1e-09;
    }
}
