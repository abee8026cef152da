/*
 * Builds the geometry groups for references that share one key. The group's name is the category
 * name of a graphics style looked up in the target document. The references are then split by
 * element id, and each split becomes a group created against the source document and transform.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ElementGroupBuilder
{
    readonly IGeometryFetcher geometryFetcher;
    readonly ElementId groupKey;
    readonly IList<ElementGeometryGroup> groups;
    readonly string name;
    bool isActive;

    public ElementGroupBuilder(IGrouping<ElementId, GeometryReferenceInfo> references, Document document, Document sourceDocument, Transform transform)
    {
        SetActive(true);
        groupKey = references.Key;
        // Falls back to an empty string when the element is missing or is not a GraphicsStyle.
        name = (document.GetElement(GetStyleId()) as GraphicsStyle)?.GraphicsStyleCategory.Name ?? string.Empty;
        // The final ToList runs CreateGroup once per element id here, so later reads of groups do
        // not rebuild them.
        groups = references.ToList()
            .GroupBy(GetElementId)
            .Select(grouping => CreateGroup(grouping, sourceDocument, transform))
            .ToList();
    }

    public string Name
        => name;
}
