// The maker's hidden-string accessor (global class): the encrypted strings are not shipped, so each key comes back as text.
internal static partial class StringLookup
{
    internal static string Get(int key) => "#" + key;

    internal static string GetString(int key) => "#" + key;

    internal static string ak(int key) => "#" + key;

    internal static string ke(int key) => "#" + key;

    internal static string GetValueForUI(int key) => "#" + key;

    internal static string fsm(int key) => "#" + key;
}
