namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// User's choice when a region is not covered by the reference surface.
    /// </summary>
    internal enum NotCoverResult
    {
        ChangeBoundary = 0,
        ExtrapolatePointsAndAddToReferenceSurface = 1,
        ExtrapolatePoints = 2,
        Cancel = 3,
        GoBack = 4,
        ContinueWithoutExtrapolating = 5
    }
}
