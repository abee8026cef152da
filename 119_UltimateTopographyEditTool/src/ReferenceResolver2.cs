/*
 * Holds one reference and several element sets, and maps any reference to geometry so it can find
 * the set or item that holds it. Resolution goes through a link instance when there is one and
 * takes the first mesh of a topography surface. Other elements are resolved from the reference. A
 * single matching candidate is returned as is; several are narrowed to the first that passes a
 * further test.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ReferenceResolver2(
    Document document,
    Reference reference,
    IList<ElementSet2> hosts)
{
    public IList<ElementSet2> GetSets() => hosts;

    public bool MatchesReference(Reference other) => reference.ElementId.Equals(other.ElementId)
                                                     && reference.LinkedElementId.Equals(other.LinkedElementId);

    /// <summary>
    /// The parameter hides the stored reference, so the argument is what gets resolved.
    /// </summary>
    public ElementSet2 FindSetForReference(Reference reference)
    {
        var target = ResolveGeometry(reference);
        if (target == null) return null;

        var candidates = hosts.Where(_ => _.ContainsGeometry(target)).ToList();
        // A single candidate is returned without the AllValid check; with several, the first
        // all-valid one wins, and with none the result is null.
        if (candidates.Count == 1) return candidates[0];

        return candidates.FirstOrDefault(_ => _.AllValid());
    }

    private GeometryObject ResolveGeometry(Reference reference)
    {
        var element = document.GetElement(reference);
        var instance = element as RevitLinkInstance;

        if (instance == null)
        {
            return GetRawForm(element, reference);
        }

        var linkedElement = instance.GetLinkDocument().GetElement(reference.LinkedElementId);
        // The reference is rebuilt so it is valid inside the link document.
        var linkedReference = reference.CreateReferenceInLink();

        return GetRawForm(linkedElement, linkedReference);
    }

    private GeometryObject GetRawForm(Element element, Reference reference)
    {
        try
        {
            if (element is TopographySurface)
            {
                // For a topography surface the reference is ignored, and the first Mesh is used.
                // No mesh, or no geometry, gives null.
                return element
                    .get_Geometry(new Options())
                    ?.FirstOrDefault(_ => _ is Mesh) as Mesh;
            }

            return element.GetGeometryObjectFromReference(reference);
        }
        catch
        {
            // Any exception becomes null, which callers treat as an unresolved reference.
            return null;
        }
    }

    public IGeometryTester FindElementForReference(Reference reference)
    {
        var target = ResolveGeometry(reference);
        if (target == null) return null;

        // Items are taken from every set whose items touch the target, so the Intersects check
        // below picks the item itself.
        var candidates = hosts.Where(_ => _.ContainsGeometry(target))
            .SelectMany(_ => _.GetElements())
            .ToList();

        if (candidates.Count == 1) return candidates[0];

        return candidates.FirstOrDefault(_ => _.Intersects(target));
    }

    /// <summary>
    /// A set with no items also counts, since AllValid is true for it.
    /// </summary>
    public bool HasAnyElements() => hosts.Any(_ => _.AllValid());

    public IList<IProfilePoint> GetAllItems()
    {
        return hosts
            .SelectMany(_ => _.GetItems())
            .ToList();
    }

    public IList<IProfilePoint> TakeAndRefreshItems()
    {
        var activeObjects = hosts
            .SelectMany(_ => _.GetElements())
            .Where(_ => _.HasScene)
            .ToList();

        // Nodes are read before KillScene runs on their objects, and only objects with a scene are
        // taken.
        var moved = activeObjects
            .SelectMany(_ => _.GetNodes())
            .ToList();

        foreach (var activeObject in activeObjects)
        {
            activeObject.KillScene();
        }

        return moved;
    }

    public IList<ElementId> GetElementIdsFromSets() => hosts.SelectMany(_ => _.GetElementIds()).ToList();
}
