/*
 * Gathers the services a triangle-set builder needs. Fourteen of them arrive through the
 * constructor and are kept in readonly fields. The Revit Document and a completion flag are
 * separate mutable state that the constructor leaves alone. Whatever creates this
 * ITriangleSetBuilder must supply every dependency in the order the constructor lists them.
 */
namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.NewLoggerNS;

internal sealed class ExcavationAnalyzer : ITriangleSetBuilder
{
    private readonly ILineOffsetter _lineOffsetter;
    private readonly ITriangleOffsetter2 _triangleOffsetter;
    /// <summary>
    /// This field and GeometryTool are concrete class types rather than interfaces, so a caller
    /// must pass that class or a subclass of it.
    /// </summary>
    private readonly TriangleFilterBase _triangleFilter;
    private readonly GeometryTool _geometryTool;
    private readonly IListPartitioner _listPartitioner;
    private readonly ISpatialIndexFactory _spatialIndexFactory;
    private readonly ITriangleSurfaceBuilder _surfaceBuilder;
    private readonly INewLogger _logger;
    private readonly IGeometryTransformer _geometryTransformer;
    private readonly IFinalizable _finalizable;
    private readonly ITriangleBoundaryExtractor _boundaryExtractor;
    private readonly ITriangleGenerator2 _triangleGenerator;
    private readonly ITriangleEdgeApplier _edgeApplier;
    private readonly ITriangleMerger _triangleMerger;
    /// <summary>
    /// Not set by the constructor, so it starts as null, just as _isCompleted starts as false.
    /// </summary>
    private Document _doc;
    private bool _isCompleted;

    public ExcavationAnalyzer(ILineOffsetter lineOffsetter, ITriangleOffsetter2 triangleOffsetter,
        TriangleFilterBase triangleFilter, GeometryTool geometryTool, IListPartitioner listPartitioner,
        ISpatialIndexFactory spatialIndexFactory, ITriangleSurfaceBuilder surfaceBuilder, INewLogger logger,
        IGeometryTransformer geometryTransformer, IFinalizable finalizable,
        ITriangleBoundaryExtractor boundaryExtractor, ITriangleGenerator2 triangleGenerator,
        ITriangleEdgeApplier edgeApplier, ITriangleMerger triangleMerger)
    {
        // Each argument is stored exactly as passed, with no null check, so a null dependency is
        // accepted here without any error.
        _lineOffsetter = lineOffsetter;
        _triangleOffsetter = triangleOffsetter;
        _triangleFilter = triangleFilter;
        _geometryTool = geometryTool;
        _listPartitioner = listPartitioner;
        _spatialIndexFactory = spatialIndexFactory;
        _surfaceBuilder = surfaceBuilder;
        _logger = logger;
        _geometryTransformer = geometryTransformer;
        _finalizable = finalizable;
        _boundaryExtractor = boundaryExtractor;
        _triangleGenerator = triangleGenerator;
        _edgeApplier = edgeApplier;
        _triangleMerger = triangleMerger;
    }
}
