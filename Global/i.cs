// The maker's hidden-string accessor (global class): the encrypted strings are not shipped, so each key comes back as text.
internal static class i
{
    internal static string em(int key) => "#" + key;
}
