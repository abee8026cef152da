// The maker's hidden-string accessor (global class): the encrypted strings are not shipped, so each key comes back as text.
internal static class StringCache
{
    internal static string ai(int key) => "#" + key;

    internal static string cwc(int key) => "#" + key;

    internal static string Get(int key) => "#" + key;

    internal static string GetFunctionLabel(int key) => "#" + key;

    internal static string dr(int key) => "#" + key;

    internal static string GetString(int key) => "#" + key;

    internal static string ib(int key) => "#" + key;
}
