namespace UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS.AddFaceAreaAnalyserNS.DefaultAddFaceAreaAnalyserNS
{
    /// <summary>
    /// The add-face area analyser of elements that are neither host objects nor topography surfaces, as the container registers it and
    /// AddFaceElementFactory resolves it.
    /// </summary>
    interface IDefaultAddFaceAreaAnalyser : IAddFaceAreaAnalyser
    {
    }
}
