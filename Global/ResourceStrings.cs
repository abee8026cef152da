// The maker's hidden-string accessor (global class): the encrypted strings are not shipped, so each key comes back as text.
internal sealed partial class ResourceStrings
{
    internal static string bct(int key) => "#" + key;
    internal static string ahr(int key) => "#" + key;

    internal static string cv(int key) => "#" + key;

    internal static string Decrypt(int key) => "#" + key;

    internal static string dj(int key) => "#" + key;

    internal static string ev(int key) => "#" + key;

    internal static string Get(int key) => "#" + key;

    internal static string GetString(int key) => "#" + key;

    internal static string LookupString(int key) => "#" + key;

    internal static string ok(int key) => "#" + key;

    internal static string rg(int key) => "#" + key;

    internal static string ResolveString(int key) => "#" + key;

    internal static string RetrieveString(int key) => "#" + key;
}
