/*
 * Supplies floors either from the user's current selection or from an interactive pick, each
 * filtered to floors. A prototype built with the filter factory is cloned per UI document by
 * Create. Only those clones have a document to work on.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Linq;

namespace FilledRegionMy.Entities.Selection
{
    public class RevitDocumentSelector : IDocumentSelector, IDocumentSelectorPrototype
    {
        private readonly ISelectionFiltersFactory _selectionFactory;
        private UIDocument _uidoc;

        public RevitDocumentSelector(ISelectionFiltersFactory selectionFiltersFactory)
        {
            _selectionFactory = selectionFiltersFactory;
        }

        public IDocumentSelector Create(UIDocument uidoc)
        {
            // MemberwiseClone is shallow: the clone shares the filter factory, and setting _uidoc
            // on it leaves the prototype unchanged.
            var newSelector = (RevitDocumentSelector)MemberwiseClone();
            newSelector._uidoc = uidoc;
            return newSelector;
        }

        public IReadOnlyCollection<Floor> GetSelectedFloors()
        {
            var floorsFilter = _selectionFactory.CreateFloorsSelectionFilter();

            // The filter's AllowElement lets only floors through, so Cast<Floor> only ever sees
            // floors.
            var selectedFloors = _uidoc.Selection.GetElementIds().Select(_uidoc.Document.GetElement)
                .Where(floorsFilter.AllowElement).Cast<Floor>().ToList();

            return selectedFloors;
        }

        public IReadOnlyCollection<Floor> SelectFloors()
        {
            var floorsFilter = _selectionFactory.CreateFloorsSelectionFilter();

            try
            {
                var floors = _uidoc.Selection
                    .PickObjects(ObjectType.Element, floorsFilter, Localizer.Translate(Languages.Selection.SelectionFloor)).Select(_uidoc.Document.GetElement).Cast<Floor>().ToList();

                return floors;
            }
            catch (OperationCanceledException)
            {
                return new Floor[0];
            }
        }

    }
}
