namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
/// <summary>
/// Keeps a spatial index factory and point operations for splitting lines.
/// </summary>
internal sealed class SurfaceLineIndexer : IRevitLineSplitter
{
    private readonly ISpatialIndexFactory _spatialIndexFactory;
    private readonly IEnvPointOperations _envPointOperations;

    public SurfaceLineIndexer(ISpatialIndexFactory spatialIndexFactory, IEnvPointOperations envPointOperations)
    {
        _spatialIndexFactory = spatialIndexFactory;
        _envPointOperations = envPointOperations;
    }
}
