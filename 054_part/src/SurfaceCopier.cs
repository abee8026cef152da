/*
 * Recreates the subregions and building pads of a source topography on a target topography. For
 * each copy it records the old-to-new id pair with the undo tracker and passes the new element and
 * its source to the durability service. ApplySurfaceChanges copies subregions before pads. Both
 * steps create elements, so they run inside a transaction that the caller has already opened.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SurfaceCopier : ISurfaceCopier
{
    private readonly IElementDurability _elementDurability;
    private readonly IElementsUndo _elementsUndo;

    public SurfaceCopier(IElementDurability elementDurability, IElementsUndo elementsUndo)
    {
        _elementDurability = elementDurability;
        _elementsUndo = elementsUndo;
    }

    public void ApplySurfaceChanges(TopographySurface topographyTo, TopographySurface topographyFrom)
    {
        SubRegion(topographyTo, topographyFrom);
        Pad(topographyTo, topographyFrom);
    }

    void SubRegion(TopographySurface topographyTo, TopographySurface topographyFrom)
    {
        var subRegions = SelectSubRegions(topographyFrom);
        ChangeSubRegions(topographyTo, subRegions);
    }

    IList<TopographySurface> SelectSubRegions(TopographySurface topographyFrom)
    {
        // Each hosted subregion id is resolved in the source document, and the element is cast to
        // TopographySurface so that AsSiteSubRegion can read its boundary.
        return topographyFrom.GetHostedSubRegionIds().Select(topographyFrom.Document.GetElement).Cast<TopographySurface>().ToList();
    }

    void ChangeSubRegions(TopographySurface topographyTo, IList<TopographySurface> subRegions)
    {
        foreach (var sub in subRegions)
        {
            var boundary = sub.AsSiteSubRegion().GetBoundary();
            // Only the boundary is carried over. The new subregion is hosted on the target by its
            // id, and its own TopographySurface is the element that gets recorded.
            var sitReg = SiteSubRegion.Create(topographyTo.Document, boundary, topographyTo.Id);
            _elementsUndo.Add(sub.Id, sitReg.TopographySurface.Id);
            _elementDurability.AsNew(sitReg.TopographySurface, sub);
        }
    }

    void Pad(TopographySurface topographyTo, TopographySurface topographyFrom)
    {
        var pads = SelectPad(topographyFrom);
        ChangePads(topographyTo, pads);
    }

    IList<BuildingPad> SelectPad(TopographySurface topographyFrom)
    {
        // Pads have no hosted-id list, so every BuildingPad in the source document is scanned. A
        // pad is kept when its associated surface id equals the source's id, compared as integers.
        return new FilteredElementCollector(topographyFrom.Document).OfClass(typeof(BuildingPad)).Cast<BuildingPad>().
               Where(c => c.AssociatedTopographySurfaceId.IntegerValue == topographyFrom.Id.IntegerValue).ToList();
    }

    void ChangePads(TopographySurface topographyTo, IList<BuildingPad> pads)
    {
        foreach (var pad in pads)
        {
            // The new pad keeps the old pad's type, level and boundary. It is created in the
            // target's document.
            var padNew = BuildingPad.Create(topographyTo.Document, pad.GetTypeId(), pad.LevelId, pad.GetBoundary());
            _elementsUndo.Add(pad.Id, padNew.Id);
            _elementDurability.AsNew(padNew, pad);

            // Besides the pads themselves, the surfaces associated with the old and new pads are
            // paired too, so undo and durability also cover them.
            _elementsUndo.Add(pad.AssociatedTopographySurfaceId, padNew.AssociatedTopographySurfaceId);
            _elementDurability.AsNew(topographyTo.Document.GetElement(padNew.AssociatedTopographySurfaceId), topographyTo.Document.GetElement(pad.AssociatedTopographySurfaceId));
        }
    }
}
