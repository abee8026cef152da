namespace EnvParametersForToposolid.Updaters
{
    /// <summary>
    /// Names the updaters report to the host.
    /// </summary>
    internal static class IUpdaterNames
    {
        public const string ChangeToposolidGeometryUpdaterName = "ToposolidChangeGeometryUpdater";
    }
}
