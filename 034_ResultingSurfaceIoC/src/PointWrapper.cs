namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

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
