using System;

namespace ML.NewPickObjectAndOptionsBar.MultipleLinesSelection
{
    /// <summary>
    /// Enum MultipleSelectionMode contains the main selection modes for 
    /// using in PrimaryMethod.
    /// </summary>
    public enum SelectionMode
    {
        /// <summary>
        /// Intermediate is value zero, so an uninitialised SelectionMode field reads as
        /// Intermediate, not as any picking mode.
        /// </summary>
        Intermediate,
        PickByRectangle,        
        PickObject,
        SelectSecondPointInMovePoint,
        SelectFirstPointInMovePoint,
        AddPoints,
        InsertFamilyDrawLine,
        SlopePathModifyLine,
        MidPointsDrawLine,
        AddLinesSelectionMode,
        GetBorderPoints
    }
}
