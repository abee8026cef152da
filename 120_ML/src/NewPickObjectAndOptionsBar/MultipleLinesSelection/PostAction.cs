/*
 * Enumerates the follow-up actions a selection step can ask for, from starting picks and previews
 * to point edits, undo, redo and finishing.
 */
namespace ML.NewPickObjectAndOptionsBar.MultipleLinesSelection
{
    /// <summary>
    /// Перечисление возможных действий после выполнения
    /// метода PrimaryMethod
    /// </summary>
    public enum PostAction
    {
        /// <summary>
        /// No member has an explicit value, so they number 0 to 35 in declaration order;
        /// default(PostAction) is this member, since it is 0.
        /// </summary>
        StartPickObjectSelection,
        CheckCurrent,
        StartRectangleSelection,
        FinishWithAbort,
        FinishWithSucceed,
        PreHighlightNextSet,
        UnhighlightPreviousSet,
        SetNewElevationToPoints,
        AddElevation,
        DeleteHighlighted,
        GetBordersPoints,
        MoveByArrow,
        MovePoints,
        GetConnectedPoints,
        SelectFace,
        CopyPoints,
        ChangeDensityOrElevation,
        UndoPoints,
        InsertPoints,
        StartSlopePathLineCreation,
        ChangeMainMode,
        FakePicking,
        SlopePathChangePreview,
        MidPointsChangePreview,
        StartInsertMidPointsLineCreation,
        SurfaceFromEdge,
        AddLinesRecalculatePoints,
        Redo,
        AddPoints,
        SurfaceFromEdgeChangePreview,
        SpecifySurfaceRegion,
        AlignPoints,
        ChangeView,
        AddPointsClearPreview,
        SelectReferenceSurfaceToposolid,
        /// <summary>
        /// Last member, value 35; inserting or reordering members shifts the numbers of those after
        /// it.
        /// </summary>
        MatchSurfaceChangePreview
    }
}
