namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal sealed class MatchReferenceHost : IUIHost
{
    private readonly ISettingsValues existingFloorTextureAligner;
    private readonly IToolHost existingReferenceFloorPicker;
    /// <summary>
    /// The match-reference window is not created by the constructor and stays null until assigned.
    /// </summary>
    private UltimateTopographyEditTool.Entities.MatchReferenceIndividualNS.MatchReferenceWindowNS.MVVM.View.MatchReferenceSeparateWindow matchReferenceWindow;
    public MatchReferenceHost(ISettingsValues existingFloorTextureAligner, IToolHost existingReferenceFloorPicker)
    {
        this.existingFloorTextureAligner = existingFloorTextureAligner;
        this.existingReferenceFloorPicker = existingReferenceFloorPicker;
    }
}
