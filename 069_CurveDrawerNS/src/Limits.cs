/// <summary>
/// Holds a public, static, writable distance limit of one million that any code can read or change.
/// </summary>
internal static class Limits
{
   public static double maxDistance = 1e+06;
}
