namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
/// <summary>
/// Chooses an ISurfaceBuilder based on the current SurfaceSelection.
/// </summary>
internal interface IBuilderFactory
{
    ISurfaceBuilder CreateBuilder(SurfaceSelection selection);
}
