namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Selection either always inverts or varies with the action.
    /// </summary>
    internal enum MainSelectionMode
    {
        AlwaysInvert = 0,
        Various = 1
    }
}
