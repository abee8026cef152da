namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementFactoryNS.ToposolidElementFactoryNS
{
    /// <summary>
    /// Builds topo elements of toposolids; TopoElementMainFactory picks it for them and by default.
    /// </summary>
    internal interface IToposolidElementFactory : ITopoElementFactory
    {
    }
}
