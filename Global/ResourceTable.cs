// Hidden-string accessor: its encrypted table isn't here, so a string is its key as text.
internal static class ResourceTable
{
	internal static string LookupString(int key)
	{
		return "#" + key;
	}
}
