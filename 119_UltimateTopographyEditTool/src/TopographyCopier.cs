/*
 * Recreates the subregions and building pads hosted on sourceSurface onto topographySurface,
 * subregions first. Each new element is linked to its source through _elementLinker with the
 * arguments (source id, new id). It is then passed to _elementPairHandler together with its source
 * as (new, source). The create calls modify topographySurface's document, so the caller must have
 * a transaction open there.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using TopographySurface = Autodesk.Revit.DB.Architecture.TopographySurface;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographyCopier : ISurfaceComparer
{
    private readonly IElementPairHandler _elementPairHandler;
    private readonly IElementLinker _elementLinker;

    public TopographyCopier(IElementPairHandler elementPairHandler,
        IElementLinker elementLinker)
    {
        _elementPairHandler = elementPairHandler;
        _elementLinker = elementLinker;
    }

    public void CompareSurfaces(TopographySurface topographySurface, TopographySurface sourceSurface)
    {
        ReinitializeSubRegionsOf(topographySurface, sourceSurface);
        ReinitializeBuildingPadsOf(topographySurface, sourceSurface);
    }

    private void ReinitializeSubRegionsOf(TopographySurface topographySurface, TopographySurface sourceSurface)
    {
        IList<TopographySurface> subRegions = GetHostedSubRegionsOf(sourceSurface);
        ReplaceSubRegions(topographySurface, subRegions);
    }

    private IList<TopographySurface> GetHostedSubRegionsOf(TopographySurface topographySurface)
    {
        // Hosted subregion ids are resolved in the source's document, and Cast throws if any of
        // those elements is not a TopographySurface.
        return topographySurface.GetHostedSubRegionIds().Select(topographySurface.Document.GetElement).Cast<TopographySurface>().ToList();
    }

    private void ReplaceSubRegions(TopographySurface topographySurface, IList<TopographySurface> subRegions)
    {
        foreach (TopographySurface subRegion in subRegions)
        {
            // The new subregion takes the source boundary unchanged and is hosted by the target
            // surface's id.
            IList<CurveLoop> boundary = subRegion.AsSiteSubRegion().GetBoundary();
            SiteSubRegion newSubRegion =
                SiteSubRegion.Create(topographySurface.Document, boundary, topographySurface.Id);
            _elementLinker.LinkElements(subRegion.Id, newSubRegion.TopographySurface.Id);
            _elementPairHandler.HandleElementPair(newSubRegion.TopographySurface, subRegion);
        }
    }

    private void ReinitializeBuildingPadsOf(TopographySurface topographySurface, TopographySurface sourceSurface)
    {
        IList<BuildingPad> buildingPads = GetHostedBuildingPadsOf(sourceSurface);
        ReplaceBuildingPads(topographySurface, buildingPads);
    }

    private IList<BuildingPad> GetHostedBuildingPadsOf(TopographySurface topographySurface)
    {
        // Pads are found by scanning every BuildingPad in the source's document for those whose
        // associated surface id equals the source's id.
        return new FilteredElementCollector(topographySurface.Document)
            .OfClass(typeof(BuildingPad)).Cast<BuildingPad>()
            .Where(buildingPad => buildingPad.AssociatedTopographySurfaceId == topographySurface.Id).ToList();
    }

    private void ReplaceBuildingPads(TopographySurface topographySurface, IList<BuildingPad> buildingPads)
    {
        foreach (BuildingPad buildingPad in buildingPads)
        {
            // The copy takes the source pad's type id, level id and boundary as they are, so those
            // ids must be valid in the target document.
            BuildingPad newBuildingPad = BuildingPad.Create(topographySurface.Document, buildingPad.GetTypeId(),
                buildingPad.LevelId, buildingPad.GetBoundary());
            _elementLinker.LinkElements(buildingPad.Id, newBuildingPad.Id);
            _elementPairHandler.HandleElementPair(newBuildingPad, buildingPad);

            // Besides the pad, the surfaces the pads are associated with are also linked and
            // paired: the source pad's surface with the new pad's surface, in the same argument
            // orders as above.
            _elementLinker.LinkElements(buildingPad.AssociatedTopographySurfaceId,
                newBuildingPad.AssociatedTopographySurfaceId);
            _elementPairHandler.HandleElementPair(
                topographySurface.Document.GetElement(newBuildingPad.AssociatedTopographySurfaceId),
                topographySurface.Document.GetElement(buildingPad.AssociatedTopographySurfaceId));
        }
    }
}
