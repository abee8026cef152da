/*
 * Treats a list of sub-areas as one area of a Revit document, answering hit tests against any
 * sub-area and highlighting or clearing them together. UnHighlight removes the topo points through
 * a deleter resolved from the IoC container, then deletes the direct shape elements from the
 * document.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.SubAreaNS;
// AddFaceArea.cs (Грани для добавления)
internal class AddFaceArea
{
    private readonly Document _doc;
    private readonly IList<ISubArea> _subAreas;
    private readonly ITopoPointsDeleter _topoPointsDeleter;

    public AddFaceArea(Document doc, IList<ISubArea> subAreas)
    {
        _doc = doc;
        _subAreas = subAreas;
        // The deleter is resolved once, when the area is built, so the container must already
        // register it.
        _topoPointsDeleter = IoCContainer.ResolveMain<ITopoPointsDeleter>();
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
        // An empty list counts as highlighted, since All is true when there are no elements.
        return _subAreas.All(x => x.IsHighlighted());
    }

    public void UnHighlight()
    {
        var topoPointIds = _subAreas.SelectMany(s => s.GetTopoPoints()).ToList();
        _topoPointsDeleter.Delete(_doc, topoPointIds);

        // Ids that are null, invalid or no longer resolve to a live element are dropped, and
        // Delete is skipped when none remain.
        var dirShapeElemIds = _subAreas.Select(s => s.GetDirShapeElemId()).Where(IsValidId).ToList();
        if (dirShapeElemIds.Any())
            _doc.Delete(dirShapeElemIds);
    }

    private bool IsValidId(ElementId? arg)
    {
        return arg is not null && arg != ElementId.InvalidElementId && _doc.GetElement(arg) is { IsValidObject: true };
    }

    public void Highlight()
    {
        foreach (var subArea in _subAreas)
            if (!subArea.IsHighlighted())
                subArea.Highlight();
    }

    public bool ArePointsAny()
    {
        // Only points of highlighted sub-areas count here, unlike GetTopoPoints.
        return _subAreas.Where(x => x.IsHighlighted()).Any(x => x.GetTopoPoints().Any());
    }

    public IList<ITopoPoint> GetTopoPoints()
    {
        return _subAreas.SelectMany(s => s.GetTopoPoints()).ToList();
    }


    public IList<ElementId> GetDirShapeIds()
    {
        // Unlike UnHighlight, these ids are not filtered, so entries may be null or invalid.
        return _subAreas.Select(s => s.GetDirShapeElemId()).ToList();
    }
}
