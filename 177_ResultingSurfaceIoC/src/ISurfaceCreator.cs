namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The surface finder for elements given by their solids: the finder that LineResolver hands every other element to.
/// </summary>
internal interface ISurfaceCreator : INeighborFinder
{
}
