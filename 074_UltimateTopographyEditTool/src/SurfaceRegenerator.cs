/*
 * Replaces a topography surface, inside one transaction, with a new one built from its points
 * after they pass through the comparer's distinct step with a 1e-05 tolerance. The copy is paired
 * with the original, receives its children through the merger and is bound to the old id, and then
 * the old surface is deleted. The parameterless BindSurface runs last, before commit.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Rebuilds a topography surface from its distinct points and moves its children onto the new surface.
/// </summary>
internal sealed class SurfaceRegenerator : ISurfaceCloner
{
    private const double Tolerance = 1e-05;

    private readonly IElementPairHandler _pairHandler;
    private readonly ISurfaceMerger _merger;
    private readonly ISurfaceBinder _binder;
    private readonly IRTreeXYZComparer _comparer;
    /// <summary>
    /// Set by each Clone call and read by CreateCopy, so one instance handles one surface at a
    /// time.
    /// </summary>
    private TopographySurface _surface;
    private Document _document;

    public SurfaceRegenerator(IElementPairHandler pairHandler, ISurfaceMerger merger, ISurfaceBinder binder, IRTreeXYZComparer comparer)
    {
        _pairHandler = pairHandler;
        _merger = merger;
        _binder = binder;
        _comparer = comparer;
    }

    public TopographySurface Clone(TopographySurface surface)
    {
        SetSurface(surface);
        using (var transaction = new Transaction(_document))
        {
            transaction.Start(ResourceCache.bhv(2099181119));
            var newSurface = CreateCopy();
            BindSurfaces();
            transaction.Commit();
            return newSurface;
        }
    }

    private void BindSurfaces()
    {
        _binder.BindSurface();
    }

    private TopographySurface CreateCopy()
    {
        var points = _surface.GetPoints();
        var distinctPoints = _comparer.InitialiseAndDistinct(points, Tolerance, true);
        var newSurface = TopographySurface.Create(_document, distinctPoints);
        _pairHandler.__nd33408847a215f3f5e9caefa(newSurface, _surface);
        MergeChildren(newSurface, _surface);
        _binder.BindSurface(_surface.Id, newSurface.Id);
        // Deletion comes last because the merger must still read the old surface and its children
        // while copying them.
        _document.Delete(_surface.Id);
        return newSurface;
    }

    private void MergeChildren(TopographySurface target, TopographySurface source)
    {
        _merger.MergeSurfaces(target, source);
    }

    private void SetSurface(TopographySurface surface)
    {
        _surface = surface;
        _document = surface.Document;
    }
}
