namespace ML.Infrastructure.Enums
{
    /// <summary>
    /// The tools' own commands, whose names become transaction names (StrLoc).
    /// </summary>
    public enum RevitCommandId
    {
        ChangeIsogypsumElevationName
    }
}
