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
