namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.NewLoggerNS;

/// <summary>
/// Solves the surface by building triangles and then finalizing them, with logging.
/// </summary>
internal sealed class SurfaceSolverService : LoggingContext
{
    private readonly INewLogger _logger;
    private readonly ITriangleBuilder _triangleBuilder;
    private readonly IFinalizable _finalizable;
    private Document _document;

    public SurfaceSolverService(INewLogger logger, ITriangleBuilder triangleBuilder, IFinalizable finalizable)
    {
        _logger = logger;
        _triangleBuilder = triangleBuilder;
        _finalizable = finalizable;
    }
}
