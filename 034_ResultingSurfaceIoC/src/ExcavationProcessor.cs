namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.NewLoggerNS;

/// <inheritdoc />
internal sealed class ExcavationProcessor : ITriangleGroupBuilder
{
    #region Fields

    private readonly ITriangleBuilder _triangleBuilder;
    private readonly ITriangleSetBuilder _triangleSetBuilder;
    private readonly IDocumentTask _documentTask;
    private readonly TrianglePicker _trianglePicker;
    /// <summary>
    /// Context shared with the logger, so nested steps of the run report to the same view.
    /// </summary>
    private readonly LoggingContext _loggingContext;
    private readonly INewLogger _logger;
    private readonly ILineExtractor _lineExtractor;
    private readonly IFinalizable _finalizable;
    private readonly ITriangleSurfaceBuilder _surfaceBuilder;
    private readonly IRunnerFactory _runnerFactory;
    private readonly IMultilingualTextProvider _textProvider;
    private Document? _doc;
    /// <summary>
    /// The triangle filter is applied to triangles before the surface is built.
    /// </summary>
    private readonly ITriangleFilter _triangleFilter;
    /// <summary>
    /// Revit UI application and document are assigned per command run.
    /// </summary>
    private UIApplication? _commandData;

    #endregion
}
