/// <summary>
/// Implements IGeometryTransformer and takes no dependencies, so it can be created with new.
/// </summary>
internal sealed class PointMapper : IGeometryTransformer
{
    public PointMapper()
    {
    }
}
