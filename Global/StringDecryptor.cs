// The maker's hidden-string accessor (global class): the encrypted strings are not shipped, so each key comes back as text.
internal static class StringDecryptor
{
    internal static string kb(int key) => "#" + key;
    internal static string GetString(int key) => "#" + key;
}
