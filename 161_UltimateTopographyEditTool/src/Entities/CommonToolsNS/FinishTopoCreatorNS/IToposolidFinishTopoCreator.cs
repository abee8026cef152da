namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS
{
    /// <summary>
    /// The toposolid's finisher: FinishTopoCreatorFactory hands it out for TopoElemType.Toposolid.
    /// </summary>
    internal interface IToposolidFinishTopoCreator : IFinishTopoCreator
    {
    }
}
