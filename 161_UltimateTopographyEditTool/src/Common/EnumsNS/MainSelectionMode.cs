namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Selection either always inverts or varies with the action.
    /// </summary>
    internal enum MainSelectionMode
    {
        AlwaysInvert = 0,
        Various = 1,
        // Named by the callers; the enum lacked them.
        ModifyPoints = 2,
        None = 3,
        PointsOnly = 4
    }
}
