/*
 * A Revit selection filter that rejects elements whose Id is in the given list, then those the
 * schema entity checker excludes, and lets a category selector decide the rest. Every reference is
 * accepted.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace ResultingSurfaceIoC.Entities.Filters
{
    public class ElementSelectionFilter : ISelectionFilter
    {
        private readonly IList<ElementId> _elementIds;
        private readonly ElementExclusionChecker _exclusionChecker;

        public ElementSelectionFilter(IList<ElementId> elementIds)
        {
            _elementIds = elementIds;
            _exclusionChecker = new SchemaEntityFilter();
        }

        public bool AllowElement(Element elem)
        {
            // A null element maps to InvalidElementId, so it is rejected here only if that id is
            // in the list.
            if (_elementIds.Contains(elem?.Id ?? ElementId.InvalidElementId))
            {
                return false;
            }
            
            if (_exclusionChecker.IsExcluded(elem))
            {
                return false;
            }
            // A new category selector is built on each call.
            return new CategoryElementSelector().AllowsElement(elem);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}
