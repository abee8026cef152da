// The maker's hidden-string accessor (global class) of 115's language resources: the encrypted strings are not shipped, so each key comes back as text.
internal static class f
{
    internal static string a(int key) => "#" + key;
}
