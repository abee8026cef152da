namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS
{
    /// <summary>
    /// Builds the finished topography surface; FinishTopoCreatorFactory hands it out for
    /// topography surfaces.
    /// </summary>
    internal interface ITopographyFinishTopoCreator : IFinishTopoCreator
    {
    }
}
