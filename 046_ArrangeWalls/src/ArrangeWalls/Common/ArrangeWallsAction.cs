namespace ArrangeWalls.Common
{
    /// <summary>
    /// What the window asks the control handler to do when it raises its external event.
    /// </summary>
    public enum ArrangeWallsAction
    {
        None,
        ManualSelection,
        AutoSelection,
        Arrange
    }
}
