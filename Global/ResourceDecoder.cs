// The maker's hidden-string accessor under another of its names (global class): the encrypted strings are not shipped, so each key comes back as text.
internal static class ResourceDecoder
{
    internal static string GetString(int key) => "#" + key;
}
