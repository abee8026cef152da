/// <summary>
/// Holds a default label that StringTable supplies at type initialization.
/// </summary>
internal static class TextConstants
{
	public static string DefaultLabel = StringTable.ba(-1552261505);
}
