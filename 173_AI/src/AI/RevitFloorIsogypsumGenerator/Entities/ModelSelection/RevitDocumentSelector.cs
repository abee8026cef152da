/*
 * Reads floors and roofs from a UI document, either from the current selection or by asking the
 * user to pick them, optionally limited to floors that already have isogypsums. The instance built
 * with the filters factory acts as a prototype: Create clones it and binds the clone to one
 * UIDocument. The selection methods must be called on such a clone, because the prototype's own
 * document field stays unset. Picking methods turn a cancelled pick into an empty result.
 */
using System.Collections.Generic;
using System.Linq;
using AI.RevitFloorIsogypsumGenerator.Services;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;


namespace AI.RevitFloorIsogypsumGenerator.Entities.ModelSelection
{
    public class RevitDocumentSelector : IDocumentSelector, IDocumentSelectorPrototype
    {
        private readonly ISelectionFiltersFactory selectionFiltersFactory;
        /// <summary>
        /// Set only on clones made by Create.
        /// </summary>
        private UIDocument uidoc;


        public RevitDocumentSelector(ISelectionFiltersFactory selectionFiltersFactory)
        {
            this.selectionFiltersFactory = selectionFiltersFactory;
        }


        public IDocumentSelector Create(UIDocument uidoc)
        {
            // MemberwiseClone copies the filters-factory reference, so every clone shares the same
            // factory.
            var instance = (RevitDocumentSelector) MemberwiseClone();
            instance.uidoc = uidoc;
            var result = (IDocumentSelector) instance;

            return result;
        }
        
        public IReadOnlyCollection<HostObject> SelectFloors()
        {
            var filter = selectionFiltersFactory.CreateFloorOrRoofSelectionFilter();
            var doc = uidoc.Document;
            try
            {
                var result = uidoc
                    .Selection
                    .PickObjects(ObjectType.Element, filter, Localizer.Translate(ResourceNames.SelectObjectsText))
                    .Select(doc.GetElement)
                    .Cast<HostObject>()
                    .ToList();

                return result;
            }
            catch (OperationCanceledException)
            {
                // Cancelling the pick lands here and yields an empty list instead of an exception.
                return new List<HostObject>(0);
            }
        }

        public IReadOnlyCollection<HostObject> GetSelectedFloors()
        {
            var filter = selectionFiltersFactory.CreateFloorOrRoofSelectionFilter();
            // Unlike SelectFloors this reads what is already selected, without prompting; elements
            // the filter rejects are dropped, as are any that are not host objects.
            var result =
                uidoc
                    .Selection
                    .GetElementIds()
                    .Select(uidoc.Document.GetElement)
                    .Where(filter.AllowElement)
                    .OfType<HostObject>()
                    .ToList();

            return result;
        }
        
        public IEnumerable<Reference> GetPreSelectedFloors()
        {
            var filter = selectionFiltersFactory.CreateFloorOrRoofSelectionFilter();
            // Same selection check as GetSelectedFloors, but returns references to the accepted
            // elements instead of the elements.
            var result =
                uidoc
                    .Selection
                    .GetElementIds()
                    .Select(uidoc.Document.GetElement)
                    .Where(filter.AllowElement)
                    .Select(f => new Reference(f))
                    .ToList();

            return result;
        }

        public IEnumerable<HostObject> GetSelectedFloorsWithIsogypsums()
        {
            // The filter is built from the parent floors found at this moment; the result is not
            // materialized, so the current selection is read only when the caller enumerates it.
            var filter = selectionFiltersFactory.CreateFloorsWithGypsumsSelectionFilter(uidoc.Document);
            var result =
                uidoc
                    .Selection
                    .GetElementIds()
                    .Select(uidoc.Document.GetElement)
                    .Where(filter.AllowElement)
                    .OfType<HostObject>();

            return result;
        }

        public IEnumerable<HostObject> SelectFloorsWithIsogypsums()
        {
            var filter = selectionFiltersFactory.CreateFloorsWithGypsumsSelectionFilter(uidoc.Document);
            try
            {
                // PickObjects runs, and can throw on cancel, inside the try, while the conversion
                // to host objects is deferred until the caller enumerates.
                var result = uidoc
                    .Selection
                    .PickObjects(ObjectType.Element, filter, Localizer.Translate(ResourceNames.SelectObjectsText))
                    .Select(uidoc.Document.GetElement)
                    .Cast<HostObject>();

                return result;
            }
            catch (OperationCanceledException)
            {
                return Enumerable.Empty<HostObject>();
            }
        }
    }
}
