namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.NewLoggerNS;

/// <summary>
/// Builds surfaces from triangle edges with the geometry tool and logs through the logger.
/// </summary>
internal sealed class SurfaceBuilderService : ITriangleEdgeApplier
{
    private readonly GeometryTool _geometryTool;
    private readonly INewLogger _logger;
    private readonly IListPartitioner _listPartitioner;
    private Document _document;

    /// <summary>
    /// The Document is not taken here; it is held in a separate mutable field.
    /// </summary>
    public SurfaceBuilderService(GeometryTool geometryTool, INewLogger logger, IListPartitioner listPartitioner)
    {
        _geometryTool = geometryTool;
        _logger = logger;
        _listPartitioner = listPartitioner;
    }
}
