using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ElementIdSelectionFilter : ISelectionFilter
{
    private readonly IList<ElementId> allowedIds;

    public ElementIdSelectionFilter(IList<ElementId> allowedIds)
    {
        this.allowedIds = allowedIds;
    }

    /// <summary>
    /// List lookup is linear in the number of allowed ids. An empty list rejects every element.
    /// </summary>
    public bool AllowElement(Element element)
    {
        return allowedIds.Contains(element.Id);
    }

    /// <summary>
    /// Every reference is accepted, so filtering happens at element level only.
    /// </summary>
    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
