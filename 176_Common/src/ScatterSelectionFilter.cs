/*
 * Selection filter that lets through only elements passing ScatterGroupOrAssemblyFilter and
 * accepts every reference.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using DisperseElementsNew.Common.Data;

internal sealed class ScatterSelectionFilter : ISelectionFilter
{
    public bool AllowElement(Element elem)
    {
        return ScatterGroupOrAssemblyFilter.PassesFilter(elem);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
