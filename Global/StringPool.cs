// The maker's hidden-string table (global class) of the wall arranger: the encrypted strings are not shipped, so each key comes back as text.
internal static class StringPool
{
    internal static string Get2(int key) => "#" + key;
}
