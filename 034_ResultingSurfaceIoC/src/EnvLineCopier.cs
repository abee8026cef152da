namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using ResultingSurfaceIoC.Entities.LineNS;

/// <inheritdoc />
internal sealed class EnvLineCopier : EnvLineBase
{
    #region Fields

    private readonly EnvLine _source;
    private EnvLine _step;

    #endregion

    #region Constructors

    /// <inheritdoc />
    public EnvLineCopier(EnvLine source)
    {
        _source = source;

        // Working copy built from the source's endpoints with false as the third argument, so the
        // source itself stays unchanged.
        _step = new EnvLine(_source.StartPoint, _source.EndPoint, false);
    }

    #endregion
}
