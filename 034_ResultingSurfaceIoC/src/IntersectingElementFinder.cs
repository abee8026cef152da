namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.NewLoggerNS;

/// <inheritdoc />
internal sealed class IntersectingElementFinder : IElementDeleter
{
    #region Fields

    private readonly SurfaceElementSource _surfaceElementSource;
    private readonly INewLogger _logger;
    /// <summary>
    /// Document of the current run, null until assigned.
    /// </summary>
    private Document? _doc;

    #endregion

    #region Constructors

    /// <inheritdoc />
    public IntersectingElementFinder(SurfaceElementSource surfaceElementSource, INewLogger logger)
    {
        // The element source provides the candidate surfaces checked for intersection.
        _surfaceElementSource = surfaceElementSource;
        _logger = logger;
    }

    #endregion
}
