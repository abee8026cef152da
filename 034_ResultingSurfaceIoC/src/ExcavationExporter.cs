/*
 * Holds, for an IElementQuery implementation, seven collaborators passed in through the
 * constructor and two nullable Revit handles; the constructor only stores the collaborators, so
 * building the class does no other work.
 */
namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.NewLoggerNS;

/// <inheritdoc />
internal sealed class ExcavationExporter : IElementQuery
{
    #region Fields

    private readonly ITriangleGroupBuilder _triangleGroupBuilder;
    private readonly IEntityConverter _entityConverter;
    private readonly INewLogger _logger;
    private readonly IRunnerFactory _runnerFactory;
    private readonly ILineExtractor _lineExtractor;
    private readonly IFinalizable _finalizable;
    private readonly ISelectionFilterFactory _selectionFilterFactory;
    /// <summary>
    /// The document and UI application handles start null because the constructor never sets them,
    /// so any code reading them must assign them first or check for null.
    /// </summary>
    private Document? _doc;
    private UIApplication? _commandData;

    #endregion

    #region Constructors

    /// <inheritdoc />
    public ExcavationExporter(
        ITriangleGroupBuilder triangleGroupBuilder,
        IEntityConverter entityConverter,
        INewLogger logger,
        IRunnerFactory runnerFactory,
        ILineExtractor lineExtractor,
        IFinalizable finalizable,
        ISelectionFilterFactory selectionFilterFactory)
    {
        _triangleGroupBuilder = triangleGroupBuilder;
        _entityConverter = entityConverter;
        _logger = logger;
        _runnerFactory = runnerFactory;
        _lineExtractor = lineExtractor;
        _finalizable = finalizable;
        _selectionFilterFactory = selectionFilterFactory;
    }

    #endregion
}
