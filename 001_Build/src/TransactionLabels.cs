// The hidden-string accessor of this part's transaction names: the encrypted strings are not shipped, so each key comes back as text.
internal static class TransactionLabels
{
	internal static string Get(int key) => "#" + key;
}
