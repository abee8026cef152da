/*
 * Groups a list of sub-areas and answers questions about the group as a whole: whether a geometry
 * object or point belongs to any sub-area, and whether all of them are highlighted. Highlighting
 * is passed to each sub-area. Un-highlighting deletes the topo points of every sub-area through a
 * deleter, then deletes the direct-shape elements that still exist in the document.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.SubAreaNS;

internal class AddFaceArea
{
    private readonly Document _doc;
    private readonly IList<ISubArea> _subAreas;
    private readonly ITopoPointsDeleter _topoPointsDeleter;

    public AddFaceArea(Document doc, IList<ISubArea> subAreas)
    {
        _doc = doc;
        // The deleter is resolved from the container here rather than passed in by the caller.
        _topoPointsDeleter = IoCContainer.ResolveMain<ITopoPointsDeleter>();
        _subAreas = subAreas;
    }

    public IList<ISubArea> SubAreas => _subAreas;

    public bool ContainsGeomObject(GeometryObject geomObject)
    {
        return _subAreas.Any(x => x.AreGeomObjectEqual(geomObject));
    }

    public bool IsPointInside(XYZ point)
    {
        return _subAreas.Any(x => x.IsPointInside(point));
    }


    public bool IsHighlighted()
    {
        // All returns true on an empty list, so an area with no sub-areas counts as highlighted.
        return _subAreas.All(x => x.IsHighlighted());
    }

    public void UnHighlight()
    {
        var topoPoints = _subAreas.SelectMany(s => s.GetTopoPoints()).ToList();
        _topoPointsDeleter.Delete(_doc, topoPoints);

        // Null, invalid or already-removed ids are filtered out, and Delete is skipped when none
        // remain.
        var dirShapesIds = _subAreas.Select(s => s.GetDirShapeElemId()).Where(IsValidId).ToList();
        if (dirShapesIds.Any())
            _doc.Delete(dirShapesIds);
    }

    private bool IsValidId(ElementId arg)
    {
        if(arg is null)
            return false;
        if(arg.Equals(ElementId.InvalidElementId))
            return false;

        var el =  _doc.GetElement(arg);
        if(el is null)
            return false;

        return  el.IsValidObject;
    }

    public void Highlight()
    {
        foreach (var subArea in _subAreas)
        {
            // Already highlighted sub-areas are skipped, so a second call only highlights the
            // rest.
            if (subArea.IsHighlighted())
                continue;
            subArea.Highlight();
        }
    }

    public bool ArePointsAny()
    {
        // Only highlighted sub-areas count, so this is false when none is highlighted.
        return _subAreas.Where(x => x.IsHighlighted()).Any(x => x.GetTopoPoints().Any());
    }

    public IList<ITopoPoint> GetTopoPoints()
    {
        return _subAreas.SelectMany(s => s.GetTopoPoints()).ToList();
    }

    public IList<ElementId> GetDirShapeIds()
    {
        // Unlike in UnHighlight, these ids are not filtered.
        return _subAreas.Select(s => s.GetDirShapeElemId()).ToList();
    }
}
