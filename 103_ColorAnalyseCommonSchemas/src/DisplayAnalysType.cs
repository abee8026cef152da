/// <summary>
/// Which analyses the list of already made analyses shows.
/// </summary>
internal enum DisplayAnalysType
{
    All,
    Slope,
    Elevation
}
