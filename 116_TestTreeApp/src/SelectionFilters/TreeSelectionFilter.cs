/*
 * Limits interactive picking to one kind of element chosen by the mode. Tree accepts
 * planting-category elements whose runtime type is FamilyInstance, and Assembly accepts any
 * assembly. LineScatter accepts assemblies, and Spline accepts lines-category CurveElement or
 * DetailCurve elements, but these last two only when CollectionChecks.fh accepts the pool and the
 * pool holds the element's UniqueId. References are never accepted.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using TestTreeApp.Handlers;

namespace TestTreeApp.SelectionFilters
{
    public class TreeSelectionFilter : ISelectionFilter
    {
        /// <summary>
        /// The Tree default is always replaced by the constructor's mode.
        /// </summary>
        private SelectionMode mode = SelectionMode.Tree;
        private List<string> poolOfElements;

        public TreeSelectionFilter(SelectionMode mode, List<string> poolOfElements)
        {
            this.mode = mode;
            this.poolOfElements = poolOfElements;
        }

        bool ISelectionFilter.AllowElement(Element element)
        {
            switch (mode)
            {
                case SelectionMode.Tree:
                    // GetType().Name compares the exact runtime class name, so a subclass with
                    // another name does not match.
                    if (element.Category.Id == new ElementId(BuiltInCategory.OST_Planting)
                        && element.GetType().Name == "FamilyInstance")
                        return true;
                    break;
                case SelectionMode.Assembly:
                    if (element.Category.Id == new ElementId(BuiltInCategory.OST_Assemblies))
                        return true;
                    break;
                case SelectionMode.LineScatter:
                    if (element.Category.Id == new ElementId(BuiltInCategory.OST_Assemblies))
                    {
                        // The pool holds UniqueId strings rather than ElementId values, and each
                        // lookup is a linear search of the list.
                        if (CollectionChecks.fh(poolOfElements)) 
                        if (poolOfElements.Contains(element.UniqueId))
                            return true;
                    }
                    break;
                case SelectionMode.Spline:
                    if (element.Category.Id == new ElementId(BuiltInCategory.OST_Lines)
                        && (element.GetType().Name == "CurveElement" || element.GetType().Name == "DetailCurve"))
                    {
                        if (CollectionChecks.fh(poolOfElements)) 
                        if (poolOfElements.Contains(element.UniqueId))
                            return true;
                    }
                    break;
                // A mode with no case here rejects every element.
                default:
                    return false;
            }
            return false;
        }

        bool ISelectionFilter.AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
