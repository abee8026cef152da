namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Current kind of interactive selection.
    /// </summary>
    internal enum SelectionMode
    {
        /// <summary>
        /// Value 0, so a default-initialised selection mode is Intermediate.
        /// </summary>
        Intermediate = 0,
        PickByRectangle = 1,
        PickObject = 2,
        SelectSecondPointInMovePoint = 3,
        SelectFirstPointInMovePoint = 4,
        AddPoints = 5,
        InsertFamilyDrawLine = 6,
        SlopePathModifyLine = 7,
        MidPointsDrawLine = 8,
        AddLinesSelectionMode = 9,
        GetBorderPoints = 10,
        SplitLine = 11,
        MoveByMouse = 12
    }
}
