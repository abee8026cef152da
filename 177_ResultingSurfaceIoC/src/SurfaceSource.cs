namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
/// <summary>
/// Selection is 0, which makes it the default value.
/// </summary>
internal enum SurfaceSource
{
    Selection = 0,
    ExistingSurface = 1,
}
