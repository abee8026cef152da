/*
 * Selection filter that lets the user pick only topography surfaces that neither of two injected
 * checks rejects.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Selection;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class TopographySelectionFilter(
    ElementExclusionChecker docFactorySelectionFilter,
    CategoryElementSelector revitClassUtils)
    : ISelectionFilter
{
    public bool AllowElement(Element elem)
    {
        // A true from either collaborator rejects the element, so only elements both return false
        // for reach the type test.
        if(docFactorySelectionFilter.AllowElement(elem))
        {
            return false;
        }
        if(revitClassUtils.IsElementValid(elem))
        {
            return false;
        }

        return elem is TopographySurface;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        // References are not filtered, so the element test alone decides what can be picked.
        return true;
    }
}
