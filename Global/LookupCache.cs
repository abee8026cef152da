// The maker's hidden-string accessor (global class) of 040's family thumbnail tool: the encrypted strings are not shipped, so each key comes back as text.
internal static class LookupCache
{
    internal static string hj(int key) => "#" + key;
}
