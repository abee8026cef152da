namespace UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS.AddFaceAreaAnalyserNS.HostObjectAddFaceAreaAnalyserNS
{
    /// <summary>
    /// The add-face area analyser of host objects (floors, roofs, walls), as the container registers it and
    /// AddFaceElementFactory resolves it.
    /// </summary>
    interface IHostObjectAddFaceAreaAnalyser : IAddFaceAreaAnalyser
    {
    }
}
