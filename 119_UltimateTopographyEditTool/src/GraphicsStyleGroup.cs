/*
 * Gathers the geometry entries that share one graphics style into a group. Each member is a
 * GeometryGroup, one per distinct element Id, built from that element's geometry in linkDocument
 * and moved by transform. The style's category name comes from document, and the group starts
 * marked. Callers can pull the visible preview geometry for a view, or run ProcessItems or
 * FinalizeItems on every member.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CurveDrawerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class GraphicsStyleGroup
{
    private readonly ElementId graphicsStyleId;
    private readonly IList<GeometryGroup> members;
    private readonly string name;
    private bool isMarked;

    public GraphicsStyleGroup(IGrouping<ElementId, GeometryEntry> entries, Document document, Document linkDocument, Transform transform)
    {
        SetMarked(true);
        graphicsStyleId = entries.Key;
        // The name falls back to an empty string when the style id doesn't resolve to a
        // GraphicsStyle in document.
        name = (document.GetElement(GetGraphicsStyleId()) as GraphicsStyle)?
                   .GraphicsStyleCategory.Name ?? string.Empty;

        // Entries with the same Id collapse into one member, so three entries for one element give
        // a single GeometryGroup.
        members = entries.ToList().GroupBy(entry => entry.Id).Select(group =>
        {
            IList<GeometryObject> geometry = linkDocument.GetElement(group.Key)
                .get_Geometry(new Options())
                .GetTransformed(transform)
                .ToList();

            return new GeometryGroup(geometry);
        }).ToList();
    }

    public ElementId GetGraphicsStyleId()
    {
        return graphicsStyleId;
    }

    public IList<GeometryGroup> GetMembers()
    {
        return members;
    }

    public string Name
    {
        get { return name; }
    }

    public bool IsMarked()
    {
        return isMarked;
    }

    public void SetMarked(bool marked)
    {
        isMarked = marked;
    }

    public IList<GeometryObject> GetGeometryInView(View view)
    {
        return GetMembers()
            .Where(member => member.IsVisibleIn(view))
            .SelectMany(member => member.Previews)
            .Select(preview => preview.Geometry)
            .ToList();
    }

    public void ExecuteMembers()
    {
        foreach (GeometryGroup member in GetMembers())
        {
            member.ProcessItems();
        }
    }

    public void ResetMembers()
    {
        foreach (GeometryGroup member in GetMembers())
        {
            member.FinalizeItems();
        }
    }
}
