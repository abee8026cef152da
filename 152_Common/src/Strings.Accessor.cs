// The hidden-string accessor of this part: the encrypted strings are not shipped, so each key comes back as text.
internal static partial class Strings
{
	internal static string Get(int key) => "#" + key;

	internal static string ki(int key) => "#" + key;
}
