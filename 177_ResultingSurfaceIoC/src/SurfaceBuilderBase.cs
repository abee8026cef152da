namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The surface finder for host objects (walls, floors, roofs): the finder that LineResolver hands host objects to.
/// </summary>
internal interface SurfaceBuilderBase : INeighborFinder
{
}
