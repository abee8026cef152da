namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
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
