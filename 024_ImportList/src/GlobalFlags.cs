/// <summary>
/// Assembly-wide static switch, true until some code sets it false.
/// </summary>
internal static class GlobalFlags
{
	public static bool IsEnabled = true;
}
