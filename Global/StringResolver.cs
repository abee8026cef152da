// The maker's hidden-string accessor (global class): the encrypted strings are not shipped, so each key comes back as text.
internal static partial class StringResolver
{
    internal static string bu(int key) => "#" + key;

    internal static string dj(int key) => "#" + key;

    internal static string Get(int key) => "#" + key;

    internal static string GetString(int key) => "#" + key;

    internal static string mj(int key) => "#" + key;

    internal static string Resolve(int key) => "#" + key;

    internal static string Lookup2(int key) => "#" + key;
}
