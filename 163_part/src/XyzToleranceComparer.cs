using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
///     座標許容差比較
/// </summary>
internal sealed class XyzToleranceComparer : IEqualityComparer<XYZ>
{
    private readonly double command_Tolerance;

    /// <summary>
    ///     構築関数
    /// </summary>
    /// <param name="tolerance"></param>
    public XyzToleranceComparer(double tolerance)
    {
        command_Tolerance = tolerance;
    }

    #region implement

    /// <summary>
    ///     基準比較
    /// </summary>
    /// <param name="left"></param>
    /// <param name="right"></param>
    /// <returns></returns>
    public bool Equals(XYZ? left, XYZ? right)
    {
        // Two points are equal only when they are closer than the tolerance. A null on either side
        // is never equal, even null compared with null.
        return left != null && right != null && left.DistanceTo(right) < command_Tolerance;
    }

    /// <summary>
    ///     ハッシュ値計算
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public int GetHashCode(XYZ obj)
    {
        // Points within the tolerance must share a hash code, and no coordinate bucketing can
        // guarantee that, so every point gets the same hash and Equals decides.
        return 0;
    }

    #endregion
}
