// The maker's hidden-string table (global class): the encrypted strings are not shipped, so each key comes back as text.
internal static partial class StringTable
{
    internal static string ak(int key) => "#" + key;

    internal static string ay(int key) => "#" + key;

    internal static string ba(int key) => "#" + key;

    internal static string bff(int key) => "#" + key;

    internal static string fc(int key) => "#" + key;

    internal static string fg(int key) => "#" + key;

    internal static string Get(int key) => "#" + key;

    internal static string GetString(int key) => "#" + key;

    internal static string ik(int key) => "#" + key;
}
