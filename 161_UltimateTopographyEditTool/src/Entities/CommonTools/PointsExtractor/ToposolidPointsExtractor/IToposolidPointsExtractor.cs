namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS.ToposolidPointsExtractorNS
{
    /// <summary>
    /// Reads point sets from toposolids; PointsExtractor routes elements of that kind here.
    /// </summary>
    internal interface IToposolidPointsExtractor : IPointsExtractor
    {
    }
}
