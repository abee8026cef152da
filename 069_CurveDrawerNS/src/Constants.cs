/// <summary>
/// Holds one static double default that stays writable, so any code can change it at runtime.
/// </summary>
internal static class Constants
{
	public static double DefaultTolerance = 0.0026;
}
