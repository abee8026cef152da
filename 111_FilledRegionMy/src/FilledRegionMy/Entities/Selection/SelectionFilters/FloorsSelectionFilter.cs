/*
 * Selection filter that accepts Floor elements and no sub-element references.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Selection;

namespace FilledRegionMy.Entities.Selection.SelectionFilters
{
    /// <summary>
    /// Фильтр выбора элементов из модели
    /// </summary>
    public class FloorsSelectionFilter : ISelectionFilter
    {
        public FloorsSelectionFilter()
        {
        }

        public bool AllowElement(Element elem)
        {
            if (elem is Floor floor)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returning false rejects every reference, so picks that target faces or edges are not
        /// accepted.
        /// </summary>
        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
