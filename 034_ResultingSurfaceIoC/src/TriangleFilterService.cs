/// <summary>
/// Filters triangles, using spatial indexes made by the factory.
/// </summary>
internal sealed class TriangleFilterService : TriangleFilterBase
{
    private readonly ISpatialIndexFactory _spatialIndexFactory;

    public TriangleFilterService(ISpatialIndexFactory spatialIndexFactory)
    {
        _spatialIndexFactory = spatialIndexFactory;
    }
}
