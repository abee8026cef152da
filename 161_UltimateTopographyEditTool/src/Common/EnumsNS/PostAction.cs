namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// The action to run next after the current step; kept in the current state.
    /// </summary>
    internal enum PostAction
    {
        /// <summary>
        /// Values are explicit and not grouped by feature, so new actions go at the end with the
        /// next number.
        /// </summary>
        StartPickObjectSelection = 0,
        CheckCurrent = 1,
        StartRectangleSelection = 2,
        FinishWithAbort = 3,
        FinishWithSucceed = 4,
        PreHighlightNextSet = 5,
        UnhighlightPreviousSet = 6,
        SetNewElevationToPoints = 7,
        AddElevation = 8,
        DeleteHighlighted = 9,
        GetBordersPoints = 10,
        MoveByArrow = 11,
        MovePoints = 12,
        GetConnectedPoints = 13,
        SelectFace = 14,
        CopyPoints = 15,
        ChangeDensityOrElevation = 16,
        Undo = 17,
        InsertPoints = 18,
        StartSlopePathLineCreation = 19,
        ChangeMainMode = 20,
        FakePicking = 21,
        SlopePathChangePreview = 22,
        MidPointsChangePreview = 23,
        StartInsertMidPointsLineCreation = 24,
        SurfaceFromEdge = 25,
        AddLinesRecalculatePoints = 26,
        Redo = 27,
        AddPoints = 28,
        SurfaceFromEdgeChangePreview = 29,
        SpecifySurfaceRegion = 30,
        AlignPoints = 31,
        ChangeView = 32,
        AddPointsClearPreview = 33,
        SelectReferenceSurfaceToposolid = 34,
        MatchSurfaceChangePreview = 35,
        SplitLine = 36,
        InsertSpliLines = 37,
        SplitLineClearPreview = 38,
        Simplify = 39,
        ShowFilterWindow = 40,
        InterpolateSplitLines = 41,
        /// <summary>
        /// CAD-related actions for adding lines.
        /// </summary>
        AddLinesSelectCad = 42,
        AddLinesSelectCadShowLayersView = 43,
        ResetCad = 44,
        ChangePrehighlight = 45,
        AddPointsImportList = 46,
        MovePyPressedButton = 47,
        /// <summary>
        /// Highest value in use is 48.
        /// </summary>
        ZoomToFit = 48
    }
}
