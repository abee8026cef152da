// Hidden-string accessor of the loader: its encrypted table isn't here, so a string is its key as text.
internal static class StringDecoder
{
	internal static string Decode(int key)
	{
		return "#" + key;
	}

	internal static string Decode(string key)
	{
		return "#" + key;
	}

	internal static string ce(int key)
	{
		return "#" + key;
	}

	internal static string fb(int key)
	{
		return "#" + key;
	}

	internal static string jb(int key)
	{
		return "#" + key;
	}

	internal static string xy(int key)
	{
		return "#" + key;
	}
}
