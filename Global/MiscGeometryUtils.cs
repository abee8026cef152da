// The maker's hidden-string accessor (global class) that the topography tool's split line mode
// reads its transaction names through: the encrypted strings are not shipped, so each key comes
// back as text.
internal static class MiscGeometryUtils
{
    internal static string ezn(int key) => "#" + key;
}
