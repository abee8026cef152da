/// <summary>
/// Where an elevation base comes from: a base point of the project or a level.
/// </summary>
internal enum ElevationOrigin
{
    BasePoint,
    Level
}
