/*
 * Gets the floors chosen by the user, either from the current selection or through an interactive
 * pick prompt, both limited to floors by the filter from the injected factory. The configured
 * instance acts as a prototype: Create returns a shallow copy bound to one UIDocument. The
 * selection methods work only on such a copy, since _uiDocument is unset before that.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace CreateFilledRegionFromSurface_2018.Entities.Selection
{
    public class RevitDocumentSelector : IDocumentSelector, IDocumentSelectorPrototype
    {
        private readonly ISelectionFiltersFactory _selectionFiltersFactory;
        private UIDocument _uiDocument;

        public RevitDocumentSelector(ISelectionFiltersFactory selectionFiltersFactory)
        {
            _selectionFiltersFactory = selectionFiltersFactory;
        }

        public IDocumentSelector Create(UIDocument uidoc)
        {
            var copy = (RevitDocumentSelector)MemberwiseClone();
            copy._uiDocument = uidoc;
            return copy;
        }

        public IReadOnlyCollection<Floor> GetSelectedFloors()
        {
            var filter = _selectionFiltersFactory.CreateFloorsSelectionFilter();
            // Elements in the current selection that are not floors are left out, and with nothing
            // selected the list is empty.
            return (from id in _uiDocument.Selection.GetElementIds()
                    select _uiDocument.Document.GetElement(id)
                    into element
                    where filter.AllowElement(element)
                    select element).Cast<Floor>().ToList();
        }

        public IReadOnlyCollection<Floor> SelectFloors()
        {
            var filter = _selectionFiltersFactory.CreateFloorsSelectionFilter();
            try
            {
                // The filter admits only Floor elements, so the Cast holds for every picked
                // element.
                return (from reference in _uiDocument.Selection.PickObjects(
                            ObjectType.Element, filter, "Select surface")
                        select _uiDocument.Document.GetElement(reference)).Cast<Floor>().ToList();
            }
            catch (OperationCanceledException)
            {
                // Cancelling the pick, for example with Escape, raises Revit's
                // OperationCanceledException, which becomes an empty result instead of an error.
                return new Floor[0];
            }
        }
    }
}
