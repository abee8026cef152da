// The maker's hidden-string accessor (global class) of the scatter tool (089): the encrypted strings are not shipped, so each key comes back as text.
internal static class ConstantPool
{
    internal static string adp(int key) => "#" + key;

    internal static string GetString(int key) => "#" + key;
}
