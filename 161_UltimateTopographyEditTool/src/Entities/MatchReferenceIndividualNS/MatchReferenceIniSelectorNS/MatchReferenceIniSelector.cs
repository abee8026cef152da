/*
 * Builds the list of element ids that a match-reference operation works on. Get first stores the
 * document and selection, then takes the user's current selection, keeping only the elements the
 * filters factory accepts. If none of them qualify, it asks the user to pick faces under the
 * factory's selection filter. A cancelled or failed pick returns an empty list rather than
 * throwing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.MatchReferenceIndividualNS.MatchReferenceIniSelectorNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    internal class MatchReferenceIniSelector : IMatchReferenceIniSelector
    {
        private readonly IFiltersFactory _filtersFactory;
        private Document _doc;
        private Selection _selection;

        public MatchReferenceIniSelector(IFiltersFactory filtersFactory)
        {
            _filtersFactory = filtersFactory;
        }

        public IList<ElementId> Get(UIDocument uiDocument)
        {
            // Must run first, because both helpers read _doc and _selection, which are refreshed
            // on every call.
            Init(uiDocument);
            var selectedIds = GetSelectedElements();
            // Null, unlike an empty list, means nothing in the existing selection qualified.
            if (selectedIds is null)
            {
                selectedIds = SelectNewElements();
            }

            return selectedIds;
        }

        private IList<ElementId> SelectNewElements()
        {
            var wmKey = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.SelectTopoErrorWM);
            try
            {
                // Each picked face maps to its owning element's id, so picking two faces of one
                // element gives that id twice.
                var pickObjects = _selection.PickObjects(ObjectType.Face, _filtersFactory.MatchReferenceTopoSelectionFilter, wmKey);

                return pickObjects.Select(s => s.ElementId).ToList();
            }
            catch { return new List<ElementId>(); }
        }

        private IList<ElementId> GetSelectedElements()
        {
            // Keeps only topography elements whose define-slope check returns true.
            var elements = _selection.GetElementIds().Select(_doc.GetElement).Where(_filtersFactory.IsTopoElement).Where(x => _filtersFactory.HasDefineSlopeElement(x) == true).ToList();

            if (!elements.Any())
            {
                return null;
            }

            return elements.Select(s => s.Id).ToList();
        }

        private void Init(UIDocument uiDocument)
        {
            _doc = uiDocument.Document;
            _selection = uiDocument.Selection;
        }
    }
}
