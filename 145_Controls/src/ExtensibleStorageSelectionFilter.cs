/*
 * Filters a Revit pick so that an element can be selected only if it falls outside the extensible
 * storage filter, is not the active element and falls outside a filter built on each call.
 * References are judged by the kind of element they hit.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ExtensibleStorageSelectionFilter : ISelectionFilter
{
    private readonly Document doc;
    private readonly ExtensibleStorageFilter eSFilter;
    private ISelectionFilterFactory rTree;
    private readonly UIDocument uiDoc;
    private readonly ElementTypeFilter topoIds;
    private readonly IPointDragHandler progressBar;

    public bool AllowElement(Element element)
    {
        // progressBar is null-checked here, so this filter also works without a drag handler.
        if (progressBar != null && progressBar.EndDrag())
        {
            progressBar.EndDrag();
        }
        if (!Execute()) return false;
        // An element for which IsElementValid is true is rejected here, but the same test accepts
        // it in AllowReference.
        if (IsElementValid(element)) return false;
        // The element must match none of the three tests. rTree.CreateFilter() builds a new filter
        // on each call.
        return !eSFilter.PassesFilter(element)
            && !ApplicationHost.GetCurrent().GetActiveElementId().Equals(element.Id)
            && !rTree.CreateFilter().PassesFilter(element);
    }
    public bool AllowReference(Reference reference, XYZ position)
    {
        Element element = doc.GetElement(reference);
        if (IsElementValid(element)) return true;
        if (element is TopographySurface) return true;
        // Elements in linked models are judged through the link instance together with the
        // reference.
        if (element is RevitLinkInstance linkInstance) return IsLineElementValid(linkInstance, reference);
        return IsElementValid(element, reference);
    }
}
