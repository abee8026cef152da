using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Copies view elements, limited to the categories listed below.
/// </summary>
internal sealed class ViewFilterSource : IViewElementCopier
{
    private IList<View> views;
    private Document document;
    private IList<ElementId> sourceIds;
    private IList<ElementId> copiedIds;
    /// <summary>
    /// Only elements in the Lines and Generic Model categories are considered.
    /// </summary>
    private IList<ElementId> categoryIds = new List<ElementId>()
    {
        new ElementId(BuiltInCategory.OST_Lines),
        new ElementId(BuiltInCategory.OST_GenericModel)
    };

    public ViewFilterSource()
    {
    }
}
