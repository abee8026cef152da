namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names
/// <summary>
/// This is a shared mutable static, so a change here affects every user of the tolerance.
/// </summary>
internal static class SplineSettings
{
    public static double SplineTolerance = 0.0026;
}
