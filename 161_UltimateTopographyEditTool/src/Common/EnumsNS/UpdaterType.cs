namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Kinds of registered updaters.
    /// </summary>
    internal enum UpdaterType
    {
        IsInSketchModeUpdater = 0,
        NewToposolidUpdater = 1,
        SketchIntermediateFloorCreationUpdater = 2,
        ShaftAffectedElements = 3
    }
}
