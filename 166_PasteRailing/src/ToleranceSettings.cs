internal sealed class ToleranceSettings
{
    // Z Range for top face check
    public static double MinUpwardNormalZ = 0.25;

    public static double SlopeLimit = 0.4;

    public static int Mode = 0;

    public static string Caption = "3.28084\" (10 cm)";

    /// <summary>
    /// Tolerance applied to Z in RentaVex point comparison.
    /// </summary>
    public static double AlignmentTolerance = 0.03280839895013123;

    public static bool DebugEnabled = false;

    public static bool TraceEnabled = false;

    public static string Prefix = string.Empty;

    public static bool VerboseEnabled = false;
}
