/*
 * Replies to a case of uncovered points: change the boundary, extrapolate, continue, cancel or go
 * back, plus yes/no and other answers. Values run 0 to 16.
 */
namespace UltimateTopographyEditTool.Common.EnumsNS
{
    internal enum NotCoverResult
    {
        ChangeBoundary = 0,
        ExtrapolatePointsAndAddToReferenceSurface = 1,
        ExtrapolatePoints = 2,
        Cancel = 3,
        GoBack = 4,
        ContinueWithoutExtrapolating = 5,
        // Named by the callers; the enum lacked them.
        Average = 6,
        FailedExtrapolate = 7,
        Horizontal = 8,
        LineArc = 9,
        Lowest = 10,
        No = 11,
        Unknown = 12,
        Yes = 13
    }
}
