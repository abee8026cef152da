/*
 * Selection filter that admits exactly the elements whose ids were given at construction, never
 * references; the ids are copied into a hash set, so duplicates collapse and later changes to the
 * source do not affect it.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;


namespace AI.RevitFloorIsogypsumGenerator.Entities.ModelSelection
{
    public class RevitPredefinedListSelectionFilter : ISelectionFilter
    {
        private readonly HashSet<ElementId> ids;


        public RevitPredefinedListSelectionFilter(IEnumerable<ElementId> ids)
        {
            this.ids = new HashSet<ElementId>(ids);
        }
        
        public bool AllowElement(Element elem)
        {
            return ids.Contains(elem.Id);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
