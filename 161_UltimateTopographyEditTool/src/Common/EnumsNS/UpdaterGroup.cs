namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Separates updaters for user actions from those for the tool's own actions.
    /// </summary>
    internal enum UpdaterGroup
    {
        UserActionHandling = 0,
        PluginActionHandling = 1,
        // Named by the callers; the enum lacked them.
        CADModification = 2,
        CommonGroup = 3,
        Main = 4,
        PluginHandlePlugin = 5,
        PostMaster = 6,
        Regeneration = 7,
        UserHandlePlugin = 8
    }
}
