namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
/// <summary>
/// EnvContour is 0, which makes it the default value.
/// </summary>
internal enum ContourTool
{
    EnvContour = 0,
    Clipper = 1,
}
