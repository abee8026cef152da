/// <summary>
/// Holds one private static offset, 0.001, which is writable rather than readonly.
/// </summary>
internal static class MeshGeometryUtils
{
    private static double _duplicatorOffset = 0.001;
}
