/// <summary>
/// EnvContour is 0, which makes it the default value.
/// </summary>
internal enum ContourTool
{
    EnvContour = 0,
    Clipper = 1,
}
