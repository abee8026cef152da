// The maker's hidden-string accessor (global class): the encrypted strings are not shipped, so each key comes back as text.
internal static class TextLookup
{
    internal static string fb(int key) => "#" + key;

    internal static string GetString(int key) => "#" + key;
}
