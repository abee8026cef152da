namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Whether matching a reference surface replaces or combines.
    /// </summary>
    internal enum MatchReferenceSurfaceType
    {
        Replace = 0,
        Combine = 1
    }
}
