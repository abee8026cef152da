using Autodesk.Revit.DB;

/// <summary>
/// Compares a point's height with a plane's.
/// </summary>
internal static class XYZHeightExtensions
{
    /// <summary>
    /// True when the point lies on the horizontal plane at heightZ, within 0.00001.
    /// </summary>
    public static bool CompareToHeightZZ(this XYZ point, double heightZ) => System.Math.Abs(point.Z - heightZ) < 0.00001;
}
