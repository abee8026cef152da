namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Gives the surface builder that a selection is built with: the topography surface builder (the toposolid creator,
/// SurfaceCreator, needs a toposolid builder and settings accessor that the container doesn't register).
/// </summary>
internal sealed class CommandAvailabilityChecker : IBuilderFactory
{
    private readonly ISurfaceRunner _surfaceRunner;

    public CommandAvailabilityChecker(ISurfaceRunner surfaceRunner)
    {
        _surfaceRunner = surfaceRunner;
    }

    public ISurfaceBuilder CreateBuilder(SurfaceSelection selection) => (ISurfaceBuilder)_surfaceRunner;
}
