namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
/// <inheritdoc />
internal sealed class VolumeCalculator : IPointListSimplifier
{
    #region Fields

    private readonly IEnvPointOperations _pointOperations;
    /// <summary>
    /// Distance tolerance used when simplifying point lists, assigned later and 0 until then.
    /// </summary>
    private double _tolerance;

    #endregion

    #region Constructors

    /// <inheritdoc />
    public VolumeCalculator(IEnvPointOperations pointOperations)
    {
        // Point comparisons are delegated, so the meaning of the tolerance depends on these
        // operations.
        _pointOperations = pointOperations;
    }

    #endregion
}
