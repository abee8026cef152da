// The maker's hidden-string accessor (global class) that 145's classes read their names through: the encrypted strings are
// not shipped, so each key comes back as text.
internal static class ConstantDecoder
{
    internal static string bkq(int key) => "#" + key;

    internal static string Decode(int key) => "#" + key;

    internal static string GetString(int key) => "#" + key;
}
