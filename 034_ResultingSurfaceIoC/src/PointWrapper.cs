using ResultingSurfaceIoC.Utils;

/// <summary>
/// Lets a single EnvPoint be used where an EnvLineBase is expected.
/// </summary>
internal sealed class PointWrapper : EnvLineBase
{
    /// <summary>
    /// This is a public mutable field, so the wrapped point can be replaced after construction.
    /// </summary>
    public EnvPoint point;

    public PointWrapper(EnvPoint point)
    {
        this.point = point;
    }
}
