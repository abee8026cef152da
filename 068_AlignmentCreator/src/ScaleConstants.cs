/// <summary>
/// One shared scale factor of one million, kept in a writable static field.
/// </summary>
internal static class ScaleConstants
{
    public static double ScaleFactor = 1e6;
}
