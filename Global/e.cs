// The maker's hidden-string accessor (global class) of 015's main logic: the encrypted strings are not shipped, so each key comes back as text.
internal static class e
{
    internal static string a(int key) => "#" + key;
}
