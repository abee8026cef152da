namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS.TopographysurfacePointsExtractorNS
{
    /// <summary>
    /// Reads point sets from topography surfaces; PointsExtractor routes elements of that kind here.
    /// </summary>
    internal interface ITopographysurfacePointsExtractor : IPointsExtractor
    {
    }
}
