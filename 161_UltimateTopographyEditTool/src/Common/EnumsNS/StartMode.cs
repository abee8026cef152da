namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// How the tool starts: first time, restart, or individual surface matching.
    /// </summary>
    internal enum StartMode
    {
        Ini = 0,
        Restart = 1,
        MatchReferenceSurfaceIndividualy = 2
    }
}
