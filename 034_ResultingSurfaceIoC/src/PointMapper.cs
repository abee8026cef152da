namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
/// <summary>
/// Implements IGeometryTransformer and takes no dependencies, so it can be created with new.
/// </summary>
internal sealed class PointMapper : IGeometryTransformer
{
    public PointMapper()
    {
    }
}
