/*
 * Selection filter that accepts any floor or roof except the element whose id, as text, equals the
 * string given at construction; every reference on an accepted element passes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using CurbRampCreator.Main.Selection.ManualSelection.Entities.FiltersFactory;

namespace CurbRampCreator.Main.Selection.ManualSelection.Entities.FiltersFactory.SelectionFilters
{
    public class CurbHostFilterTarget : ISelectionFilter
    {
        public CurbHostFilterTarget(string elementId)
        {
            this.elementId = elementId;
        }

        string elementId = null;



        public bool AllowElement(Element elem)
        {
            var floorOrRoofFilter = CommonFilters.HostFilter;

           
            var pass = floorOrRoofFilter.PassesFilter(elem);
            if (pass)
                if(elem.Id.ToString() != elementId)
                return true;

            return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }

    }

}
