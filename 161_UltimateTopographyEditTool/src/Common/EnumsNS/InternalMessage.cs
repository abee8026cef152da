namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Messages shown to the user.
    /// </summary>
    internal enum InternalMessage
    {
        NotEnoughPointsToTopo = 0
    }
}
