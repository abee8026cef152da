/// <summary>
/// Numeric tolerances.
/// </summary>
internal static class Tolerances
{
    /// <summary>
    /// Same value as the fitter's minimum camera move.
    /// </summary>
    public static double Epsilon = 1e-05;
}
