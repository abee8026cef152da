namespace CurbRampCreator.Handlers
{
    /// <summary>
    /// The ramp modes the window offers; their names are stored in the project as the saved mode.
    /// </summary>
    public enum RequestId
    {
        None,
        TwoPointsAutoMode,
        TwoPointsWithoutFlaresAutoMode,
        FourPointsManualMode
    }
}
