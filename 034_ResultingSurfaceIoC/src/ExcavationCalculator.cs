namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.NewLoggerNS;

/// <inheritdoc />
internal sealed class ExcavationCalculator : ITriangleFilter
{
    #region Fields

    private readonly ITriangleProcessor _triangleProcessor;
    private readonly ITriangleSurfaceBuilder _surfaceBuilder;
    private readonly ITriangleSimplifier _triangleSimplifier;
    private readonly IFinalizable _finalizable;
    private readonly INewLogger _logger;
    /// <summary>
    /// The document is not known at construction and must be set before any Revit work.
    /// </summary>
    private Document? _doc;

    #endregion

    #region Constructors

    /// <inheritdoc />
    public ExcavationCalculator(
        ITriangleProcessor triangleProcessor,
        ITriangleSurfaceBuilder surfaceBuilder,
        ITriangleSimplifier triangleSimplifier,
        IFinalizable finalizable,
        INewLogger logger)
    {
        // All collaborators are injected, and the calculator keeps references without taking
        // ownership of them.
        _triangleProcessor = triangleProcessor;
        _surfaceBuilder = surfaceBuilder;
        _triangleSimplifier = triangleSimplifier;
        _finalizable = finalizable;
        _logger = logger;
    }

    #endregion
}
