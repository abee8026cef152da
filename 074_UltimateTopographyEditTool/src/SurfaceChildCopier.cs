/*
 * Recreates the children of a source topography surface on a target: first every hosted
 * sub-region, then every building pad accepted by SurfaceFilter's predicate. Each copy is
 * registered with the binder as old id to new id. It is also handed, together with its original,
 * to the pair handler, so later steps can relate the two.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Copies the sub-regions and building pads of one topography surface onto another.
/// </summary>
internal sealed partial class SurfaceChildCopier : ISurfaceMerger
{
    private readonly IElementPairHandler _pairHandler;
    private readonly ISurfaceBinder _binder;

    public SurfaceChildCopier(IElementPairHandler pairHandler, ISurfaceBinder binder)
    {
        _pairHandler = pairHandler;
        _binder = binder;
    }

    public void MergeSurfaces(TopographySurface target, TopographySurface source)
    {
        CopySubRegions(target, source);
        CopyBuildingPads(target, source);
    }

    private void CopySubRegions(TopographySurface target, TopographySurface source)
    {
        var subRegions = GetSubRegions(source);
        CreateSubRegions(target, subRegions);
    }

    private IList<TopographySurface> GetSubRegions(TopographySurface surface)
    {
        // Resolves hosted sub-region ids in the source's own document and casts each resolved
        // element to TopographySurface.
        return surface.GetHostedSubRegionIds()
            .Select(surface.Document.GetElement)
            .Cast<TopographySurface>()
            .ToList();
    }

    private void CreateSubRegions(TopographySurface target, IList<TopographySurface> subRegions)
    {
        foreach (var subRegion in subRegions)
        {
            var boundary = subRegion.AsSiteSubRegion().GetBoundary();
            // The new sub-region reuses the original's boundary but is hosted on the target. The
            // binder then maps the old surface id to the TopographySurface id of the new
            // sub-region.
            var newSubRegion = SiteSubRegion.Create(target.Document, boundary, target.Id);
            _binder.BindSurface(subRegion.Id, newSubRegion.TopographySurface.Id);
            _pairHandler.__nd33408847a215f3f5e9caefa(newSubRegion.TopographySurface, subRegion);
        }
    }

    private void CopyBuildingPads(TopographySurface target, TopographySurface source)
    {
        var pads = GetBuildingPads(source);
        CreateBuildingPads(target, pads);
    }

    private IList<BuildingPad> GetBuildingPads(TopographySurface surface)
    {
        // Scans every BuildingPad in the source's document. The filter receives the surface
        // through its field before its predicate runs.
        var filter = new SurfaceFilter();
        filter.Surface = surface;
        return new FilteredElementCollector(filter.Surface.Document)
            .OfClass(typeof(BuildingPad))
            .Cast<BuildingPad>()
            .Where(filter.bpr)
            .ToList();
    }

    private void CreateBuildingPads(TopographySurface target, IList<BuildingPad> pads)
    {
        foreach (var pad in pads)
        {
            var document = target.Document;
            // Each pad is rebuilt with the original's type, level and boundary. Because each pad
            // has its own associated topography surface, both the pad ids and the associated
            // surface ids are bound and paired.
            var newPad = BuildingPad.Create(document, pad.GetTypeId(), pad.LevelId, pad.GetBoundary());
            _binder.BindSurface(pad.Id, newPad.Id);
            _pairHandler.__nd33408847a215f3f5e9caefa(newPad, pad);
            _binder.BindSurface(pad.AssociatedTopographySurfaceId, newPad.AssociatedTopographySurfaceId);
            _pairHandler.__nd33408847a215f3f5e9caefa(
                document.GetElement(newPad.AssociatedTopographySurfaceId),
                document.GetElement(pad.AssociatedTopographySurfaceId));
        }
    }

    private sealed partial class SurfaceFilter
    {
        public TopographySurface Surface;
    }
}
