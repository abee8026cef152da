// The maker's hidden-string accessor (global class): the encrypted strings are not shipped, so each key comes back as text.
internal static partial class ResourceStore
{
    internal static string GetStringConstant(int key) => "#" + key;
}
