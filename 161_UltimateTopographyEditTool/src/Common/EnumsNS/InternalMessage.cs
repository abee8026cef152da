namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Messages shown to the user.
    /// </summary>
    internal enum InternalMessage
    {
        NotEnoughPointsToTopo = 0,
        // Named by the callers; the enum lacked them.
        TopoLessThanThreePoints = 1
    }
}
