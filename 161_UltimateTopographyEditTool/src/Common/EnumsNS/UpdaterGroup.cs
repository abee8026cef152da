namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Separates updaters for user actions from those for the tool's own actions.
    /// </summary>
    internal enum UpdaterGroup
    {
        UserActionHandling = 0,
        PluginActionHandling = 1
    }
}
