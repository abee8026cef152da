namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;

/// <inheritdoc />
internal sealed class ExcavationBuilder : ILineGroupOffsetter
{
    #region Fields

    private readonly IMeshLineExtractor _meshLineExtractor;
    private readonly IEnvPointOperations _pointOperations;
    private readonly ISpatialIndexFactory _spatialIndexFactory;
    /// <summary>
    /// Set per run before the mesh lines are offset.
    /// </summary>
    private Document? _doc;

    #endregion

    #region Constructors

    /// <inheritdoc />
    public ExcavationBuilder(
        IMeshLineExtractor meshLineExtractor,
        IEnvPointOperations pointOperations,
        ISpatialIndexFactory spatialIndexFactory)
    {
        // The spatial index factory speeds up line proximity queries across groups.
        _meshLineExtractor = meshLineExtractor;
        _pointOperations = pointOperations;
        _spatialIndexFactory = spatialIndexFactory;
    }

    #endregion
}
