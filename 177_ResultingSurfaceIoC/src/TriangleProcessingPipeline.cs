/*
 * Runs triangles through refine, clean and filter stages in that order, and logs each stage as a
 * step nested under a main step. After the refine and clean stages the releasable is checked; a
 * true result ends the run with an empty list. The bool overload runs only the refine stage, with
 * the same check. The document is stored per call for the refiner.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class TriangleProcessingPipeline : ITriangleFilter
{
    private readonly ITriangleRefiner2 _refiner;
    private readonly TriangleFilter2 _filter;
    private readonly ITriangleCleaner _cleaner;
    private readonly IReleasable _releasable;
    private readonly INewLogger _logger;
    /// <summary>
    /// Set at the start of each Filter call and read by both Refine overloads.
    /// </summary>
    private Document _document;

    public TriangleProcessingPipeline(
        ITriangleRefiner2 refiner,
        TriangleFilter2 filter,
        ITriangleCleaner cleaner,
        IReleasable releasable,
        INewLogger logger)
    {
        _refiner = refiner;
        _filter = filter;
        _cleaner = cleaner;
        _releasable = releasable;
        _logger = logger;
    }

    public IList<ITriangle> Filter(Document document, IList<ITriangle> triangles, ElementId elementId)
    {
        SetDocument(document);
        // Count 3 for the three stages; each stage step is started with 1 and nests under the step
        // that is current in the logger.
        EnvStep mainStep = _logger.StartNewStep(3, null);

        EnvStep step = _logger.StartNewStep(1, null);
        IList<ITriangle> refined = Refine(triangles);
        _logger.FinishStep(step);
        // Result of Release on the shared releasable; true means stop here.
        if (IsReleased())
        {
            return new List<ITriangle>();
        }

        step = _logger.StartNewStep(1, null);
        IList<ITriangle> cleaned = Clean(refined);
        _logger.FinishStep(step);
        if (IsReleased())
        {
            return new List<ITriangle>();
        }

        // The last stage runs without a release check after it.
        step = _logger.StartNewStep(1, null);
        IList<ITriangle> filtered = ApplyFilter(cleaned);
        _logger.FinishStep(step);
        _logger.FinishStep(mainStep);
        return filtered;
    }

    private bool IsReleased()
    {
        // The caller's decision rests wholly on what Release returns.
        return _releasable.Release();
    }

    /// <summary>
    /// The flag is passed straight to the refiner; no cleaning, filtering or logging happens here.
    /// </summary>
    public IList<ITriangle> Filter(Document document, IList<ITriangle> triangles, bool flag)
    {
        SetDocument(document);
        IList<ITriangle> result = Refine(triangles, flag);
        if (IsReleased())
        {
            return new List<ITriangle>();
        }

        return result;
    }

    private IList<ITriangle> Refine(IList<ITriangle> triangles, bool flag)
    {
        return _refiner.Refine(_document, triangles, flag);
    }

    private IList<ITriangle> Clean(IList<ITriangle> triangles)
    {
        return _cleaner.Clean(triangles);
    }

    private void SetDocument(Document document)
    {
        _document = document;
    }

    private IList<ITriangle> Refine(IList<ITriangle> triangles)
    {
        return _refiner.Refine(_document, triangles);
    }

    private IList<ITriangle> ApplyFilter(IList<ITriangle> triangles)
    {
        return _filter.Filter(triangles);
    }
}
