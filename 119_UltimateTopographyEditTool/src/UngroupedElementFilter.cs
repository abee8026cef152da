using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Allows only elements that the manager reports as editable and not monitored, and that are not in
/// a group.
/// </summary>
internal sealed class UngroupedElementFilter : ISelectionFilter
{
    private readonly ISelectionFilterFactory manager;
    public UngroupedElementFilter(ISelectionFilterFactory manager)
    {
        this.manager = manager;
    }
    public bool AllowElement(Element elem)
    {
        return manager.IsEditing(elem) && !manager.IsMonitored(elem) && elem.GroupId.Equals(ElementId.InvalidElementId);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
