namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementFactoryNS.TopographysurfaceTopoElementFactoryNS
{
    /// <summary>
    /// Builds topo elements of topography surfaces; TopoElementMainFactory picks it for them.
    /// </summary>
    internal interface ITopographysurfaceTopoElementFactory : ITopoElementFactory
    {
    }
}
