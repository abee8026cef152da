/// <summary>
/// Names of the host's default types.
/// </summary>
internal static class AutodeskTypeName
{
    internal const string FloorDefault = "Toposolid";
}
