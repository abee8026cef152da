namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Whether matching a reference surface replaces or combines.
    /// </summary>
    internal enum MatchReferenceSurfaceType
    {
        Replace = 0,
        Combine = 1,
        // Named by the callers; the enum lacked them.
        Append = 2,
        ByAdd = 3,
        ByReplace = 4,
        ContantUp = 5,
        NewPointsReplacement = 6
    }
}
