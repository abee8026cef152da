// The maker's hidden-string accessor (global class): the encrypted strings are not shipped, so each key comes back as text.
internal static class StringPool
{
    internal static string Get(int key) => "#" + key;

    internal static string Get2(int key) => "#" + key;

    internal static string nr(int key) => "#" + key;
}
