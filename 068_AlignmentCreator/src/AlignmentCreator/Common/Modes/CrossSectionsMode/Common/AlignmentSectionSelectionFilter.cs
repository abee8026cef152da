/*
 * Selection filter that accepts only the element given at construction, matched by id, and accepts
 * every reference.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;


namespace AlignmentCreator.Common.Modes.CrossSectionsMode.Common
{
    public class AlignmentSectionSelectionFilter : ISelectionFilter
    {
        Autodesk.Revit.DB.Element TargetElement;

        public AlignmentSectionSelectionFilter(Autodesk.Revit.DB.Element element)
        {
            TargetElement = element;
        }

        public bool AllowElement(Autodesk.Revit.DB.Element element)
        {
            // A null or deleted target element causes every element to be rejected.
            return TargetElement?.IsValidObject == true && TargetElement.Id.Equals(element.Id);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}
