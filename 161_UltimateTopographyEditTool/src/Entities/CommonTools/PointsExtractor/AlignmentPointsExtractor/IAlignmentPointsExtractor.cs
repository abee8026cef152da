namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS.AlignmentPointsExtractorNS
{
    /// <summary>
    /// Reads point sets from alignment elements; PointsExtractor routes elements of that kind here.
    /// </summary>
    internal interface IAlignmentPointsExtractor : IPointsExtractor
    {
    }
}
