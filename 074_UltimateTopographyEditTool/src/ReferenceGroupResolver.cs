/*
 * Maps a picked Reference back to the element groups and geometry matchers that own its geometry.
 * The reference's geometry object is resolved first. For a RevitLinkInstance it is looked up in
 * the link document, and for a TopographySurface it is the first Mesh of the surface's geometry.
 * Groups are then filtered with ContainsGeometry. The other members aggregate over every group:
 * ids of bound mesh matchers, whether any group has filtered elements, and the topo points they
 * feed; an extract step also releases those matchers.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ReferenceGroupResolver
{
    private readonly Document _document;
    private readonly Reference _reference;
    private readonly IList<ElementGroup> _collections;

    public ReferenceGroupResolver(Document document, Reference reference,
        IList<ElementGroup> collections)
    {
        _document = document;
        _reference = reference;
        _collections = collections;
    }

    public IList<ElementGroup> GetElementGroups()
    {
        return _collections;
    }

    /// <summary>
    /// Only element ids are compared, so two picks on different faces of the same element count as
    /// matching.
    /// </summary>
    public bool MatchesReference(Reference reference)
    {
        return _reference.ElementId.Equals(reference.ElementId) &&
               _reference.LinkedElementId.Equals(reference.LinkedElementId);
    }

    public ElementGroup FindGroup(Reference reference)
    {
        var geometryObject = GetGeometryObject(reference);

        // A failed lookup, or a topography with no mesh, yields null here and ends the search with
        // null.
        if (geometryObject == null)
            return null;

        var collections = _collections.Where(i => i.ContainsGeometry(geometryObject)).ToList();

        if (collections.Count == 1)
            return collections[0];

        return collections.FirstOrDefault(i => i.ContainsGeometry(geometryObject));
    }

    private GeometryObject GetGeometryObject(Reference reference)
    {
        var element = _document.GetElement(reference);

        if (!(element is RevitLinkInstance linkInstance))
            return GetGeometryObject(element, reference);
        var linkedElement = linkInstance.GetLinkDocument().GetElement(reference.LinkedElementId);
        // CreateReferenceInLink turns the host-side reference into one that is valid inside the
        // linked document, where the geometry lookup is made.
        var linkedReference = reference.CreateReferenceInLink();
        return GetGeometryObject(linkedElement, linkedReference);
    }

    private GeometryObject GetGeometryObject(Element element, Reference reference)
    {
        try
        {
            var geometryEception = new Options();
            // A topography surface is answered with its first Mesh rather than the referenced
            // sub-object, so any pick on it maps to that same mesh.
            if (element is TopographySurface)
                return element.get_Geometry(geometryEception).FirstOrDefault(i => i is Mesh) as Mesh;

            return element.GetGeometryObjectFromReference(reference);
        }
        catch
        {
            // Any exception from the geometry lookup is turned into null.
            return null;
        }
    }

    public IGeometryMatcher FindElementGroup(Reference reference)
    {
        var geometryObject = GetGeometryObject(reference);

        if (geometryObject == null)
            return null;

        var contexts = _collections.Where(i => i.ContainsGeometry(geometryObject))
            .SelectMany(i => i.GetGroups()).ToList();

        if (contexts.Count == 1)
            return contexts[0];

        // With several candidates, the first whose MatchesGeometry accepts the object is returned;
        // if none does, the result is null.
        return contexts.FirstOrDefault(i => i.MatchesGeometry(geometryObject));
    }

    public IList<ElementId> CollectElementIds()
    {
        return _collections.SelectMany(i => i.GetGroups())
            .Where(i => i.IsBound())
            .Where(i => i.Geometry is Mesh)
            .SelectMany(i => i.GetSelectableIds()).ToList();
    }

    public bool HasElementGroups()
    {
        return _collections.Any(i => i.HasFilteredElements());
    }

    public IList<ITopoPoint> GetTransactions()
    {
        return _collections.SelectMany(i => i.GetTransactions()).ToList();
    }

    public IList<ElementId> ExtractAndReleaseIds()
    {
        var rebarContexts = _collections.SelectMany(i => i.GetGroups())
            .Where(i => i.IsBound())
            .Where(i => i.Geometry is Mesh)
            .ToList();
        // The ids are materialized into a list before the release loop runs, so they reflect the
        // matchers as they were before release.
        var coherentIds = rebarContexts.SelectMany(i => i.GetSelectableIds()).ToList();
        foreach (var context in rebarContexts) context.ReleaseCoherentCollection();
        return coherentIds;
    }
}
