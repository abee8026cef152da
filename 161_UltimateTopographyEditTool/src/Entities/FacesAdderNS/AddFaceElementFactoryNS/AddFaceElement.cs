/*
 * Groups the AddFaceArea objects of one picked Revit element and resolves later picks against
 * them. A pick's Reference is turned into a geometry object, and when the host element is a
 * RevitLinkInstance the lookup follows it into the linked document. That object selects the areas
 * or sub-areas that contain it, and the pick's global point breaks ties between several matches.
 * Point, highlight and shape-id queries are flattened across all areas.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.SubAreaNS;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS;

internal class AddFaceElement
{
    private readonly Document _doc;
    private readonly Reference _reference;
    private readonly IList<AddFaceArea> _areas;

    public IList<AddFaceArea> Areas => _areas;

    public AddFaceElement(Document doc,Reference reference, IList<AddFaceArea> areas)
    {
        _doc = doc;
        _areas = areas;
        _reference = reference;
    }

    /// <summary>
    /// Two references match only when both the host element id and the linked element id are equal,
    /// so different elements inside the same link instance count as different.
    /// </summary>
    public bool AreSameReference(Reference reference)
    {
        return _reference.ElementId.Equals(
            reference.ElementId)
               && _reference.LinkedElementId.Equals(
               reference.LinkedElementId);
    }

    public AddFaceArea GetArea(Reference reference)
    {
        var geomObject = GetGeomObjectFromReference(
            reference);

        if (geomObject is null)
            return null;

        var areas2 = _areas
            .Where(x => x.ContainsGeomObject(geomObject))
            .ToList();

        // A single match is returned without testing the point. With zero or several matches, the
        // first area containing GlobalPoint wins, or null if none does.
        return areas2.Count == 1 
            ? areas2[0] 
            : areas2.FirstOrDefault(x => x.IsPointInside(
            reference.GlobalPoint));
    }

    private GeometryObject GetGeomObjectFromReference(Reference reference)
    {
        var element = _doc.GetElement(reference);

        if (element is not RevitLinkInstance instance)
        {
            return GetGeomObjectFromElement(element,reference);
        }
        
        var element2 = instance.GetLinkDocument()
            .GetElement(reference.LinkedElementId);

        // The linked element needs a reference that is valid inside the link document, so the host
        // reference is converted before the geometry lookup.
        var reference2= reference.CreateReferenceInLink();

        return GetGeomObjectFromElement(element2,reference2);
    }

    private GeometryObject GetGeomObjectFromElement(
        Element element, Reference reference)
    {
        try
        {
            // For a topography surface, the first Mesh in the element's geometry is used instead
            // of the lookup by reference.
            if (element is TopographySurface)
            {
                return element.get_Geometry(
                        new Options())
                    .FirstOrDefault(x => x is Mesh)
                    as Mesh;
            }

            var geom
                = element
                    .GetGeometryObjectFromReference(
                        reference);
            return geom;
        }
        catch
        {
            return null;
        }
    }

    public ISubArea GetSubArea(Reference reference)
    {
        var geomObject = GetGeomObjectFromReference(
            reference);

        if (geomObject is null)
            return null;
        
        var subAreas2 = _areas
            .Where(x => x.ContainsGeomObject(geomObject))
            .SelectMany(s => s.SubAreas)
            .ToList();

        // Follows the same rule as GetArea, but over the sub-areas pooled from every matching
        // area.
        return subAreas2.Count==1
        ? subAreas2[0]
        : subAreas2.FirstOrDefault(
            x => x.IsPointInside(
                 reference.GlobalPoint));
    }

    public bool ArePointsAny()
    {
        return _areas.Any(x => x.ArePointsAny());
    }

    public IList<ITopoPoint> GetTopoPoints()
    {
        return _areas
            .SelectMany(s => s.GetTopoPoints())
            .ToList();
    }

    public IList<ITopoPoint> ReHighlight()
    {
        var pnts = _areas
            .SelectMany(s => s.SubAreas)
            .Where(x=>x.IsHighlighted())
            .ToList();

        // Points are collected before Highlight runs again on each highlighted sub-area.
        var pnts2 = pnts.SelectMany(s => s.GetTopoPoints())
            .ToList();

        foreach (var subArea2 in pnts)
        {
            subArea2.Highlight();
        }

        return pnts2;
    }

    public IList<ElementId> GetDirShapeIds()
    {
        return _areas.SelectMany(s => s.GetDirShapeIds())
            .ToList();
    }
}
