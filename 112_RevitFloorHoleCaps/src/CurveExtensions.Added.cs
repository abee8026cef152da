using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps;

/// <summary>
/// The distance from one end of a curve to a point.
/// </summary>
internal static partial class CurveExtensions
{
    public static double GetEndPointDistance(this Curve curve, int end, XYZ point)
    {
        return curve.GetEndPoint(end).DistanceTo(point);
    }
}
