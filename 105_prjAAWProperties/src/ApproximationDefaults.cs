/// <summary>
/// Shared, writable defaults: a tolerance and a scale of 1.0.
/// </summary>
internal static class ApproximationDefaults
{
  public static double Tolerance = 0.0026;
  public static double DefaultScale = 1.0;
}
