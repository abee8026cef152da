/*
 * Selection filter where an element passes only if the shared scatter group or assembly filter
 * accepts it; a null filter rejects all elements, and every reference passes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using static DisperseElementsNew.Common.Data;

internal sealed class ScatterGroupSelectionFilter : ISelectionFilter
{
    public ScatterGroupSelectionFilter()
    {
    }

    public bool AllowElement(Element element)
    {
        bool? passes = ScatterGroupOrAssemblyFilter?.PassesFilter(element);
        return passes.GetValueOrDefault();
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
