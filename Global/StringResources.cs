// The maker's hidden-string accessor (global class): the encrypted strings are not shipped, so each key comes back as text.
internal static partial class StringResources
{
    internal static string ar(int key) => "#" + key;

    internal static string Get(int key) => "#" + key;

    internal static string pw(int key) => "#" + key;

    // 193_part's GetString reads a key that its cache lacks through here.
    private static string Decrypt(int key, bool cacheResult) => "#" + key;
}
