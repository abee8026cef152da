/// <summary>
/// The group of an elevation option in the panel's list: the absolute bases or the levels.
/// </summary>
internal enum ElevationMode
{
    SnapPoint,
    Level
}
