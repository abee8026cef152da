// The maker's hidden-string accessor (global class): the encrypted strings are not shipped, so each key comes back as text.
internal static partial class StringLookup
{
    internal static string bu(int key) => "#" + key;
}
