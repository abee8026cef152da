namespace WallCastCreator.Data
{
    /// <summary>
    /// What happened to a wall that the cast creator rebuilds: Start builds the casts of a wall
    /// for the first time; TrimElongateLocationCurve is a change of its location line.
    /// </summary>
    public enum WallChangeType
    {
        Start,
        TrimElongateLocationCurve,
    }
}
