/*
 * Selection filter that accepts any element passing CommonFilters.HostFilter except the one whose
 * id text equals the constructor's string.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace VelveRa.Entities.FiltersFactory.SelectionFilters;

public class CurbHostFilterTarget : ISelectionFilter
{
    private string TargetHostElementId = null;

    public CurbHostFilterTarget(string elementId)
    {
        TargetHostElementId = elementId;
    }

    public bool AllowElement(Element elem)
    {
        bool isAllowedByCommonSolidRampFilter =
            CommonFilters.HostFilter.PassesFilter(elem);
        if (isAllowedByCommonSolidRampFilter)
        {
            string elementId = elem.Id.ToString();
            // Compares on ElementId.ToString(), so the target must be in that text form; a null
            // target excludes nothing.
            if (elementId != TargetHostElementId)
            {
                return true;
            }
        }

        return false;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
