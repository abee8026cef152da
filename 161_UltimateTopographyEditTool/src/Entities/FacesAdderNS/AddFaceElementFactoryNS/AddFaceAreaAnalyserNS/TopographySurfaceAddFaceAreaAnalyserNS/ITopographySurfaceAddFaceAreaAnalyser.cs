namespace UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS.AddFaceAreaAnalyserNS.TopographySurfaceAddFaceAreaAnalyserNS
{
    /// <summary>
    /// The add-face area analyser of topography surfaces, as the container registers it and
    /// AddFaceElementFactory resolves it.
    /// </summary>
    interface ITopographySurfaceAddFaceAreaAnalyser : IAddFaceAreaAnalyser
    {
    }
}
