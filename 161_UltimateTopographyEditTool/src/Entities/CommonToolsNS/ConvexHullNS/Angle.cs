namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ConvexHullNS;

/// <summary>
/// Angular tolerances (radians) of the convex hull's grouping of points by angle.
/// </summary>
internal static class Angle
{
    /// <summary>
    /// 2^-22: the width of the hash buckets that ClosenessComparer sorts angles into, wider than
    /// the 1e-7 within which it counts two angles as one.
    /// </summary>
    public const double Epsilon_22 = 1.0 / (1 << 22);
}
