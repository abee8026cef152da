/*
 * Lets the user pick a loaded CAD import, in the host document or in a loaded Revit link, by
 * clicking temporary shapes built around each import. Init records the active document and
 * selection and clears the cached list. Select then builds that list, creates the shapes inside a
 * transaction and asks for a face pick limited to them. It maps the picked shape back to the
 * import's reference, or returns null. The transaction is always rolled back, so the shapes never
 * stay in the model.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.CadSelectorNS
{
    internal class CadSelector : ICadSelector
    {
        private readonly IFiltersFactory _filtersFactory;
        private readonly IViewNavigator _viewNavigator;
        private readonly ICadVisibilityDefiner _cadVisibilityDefiner;

        /// <summary>
        /// Cache of wrappers; null means not built yet. Select fills it once and reuses it until
        /// the next Init.
        /// </summary>
        private IList<BoundingBoxElement> _boundingBoxElements;

        private Document _doc;
        private Selection _selection;
        private UIDocument _uiDoc;
        private UIApplication _uiApp;


        public CadSelector(
            IFiltersFactory filtersFactory,
            IViewNavigator viewNavigator, 
            ICadVisibilityDefiner cadVisibilityDefiner)
        {
            _filtersFactory = filtersFactory;
            _viewNavigator = viewNavigator;
            _cadVisibilityDefiner = cadVisibilityDefiner;
        }

        public void Init(UIApplication uiApp)
        {
            Initialise(uiApp);
            // Resetting forces a rescan on the next Select, since an older list belongs to
            // whatever document was active before.
            _boundingBoxElements = null;
        }

        public Reference Select()
        {
            GetBoundingBoxElementsList();

            // Shows a localized message and returns null when no valid import exists.
            if (!CheckCount())
            {
                return ExitWithMessage();
            }

            // The shapes exist only inside this transaction; RollBack discards them together with
            // anything else changed in it.
            using (var t = new Transaction(_doc))
            {
                t.Start("Bounding Box Creating");

                CreateBoxes();

                var reference = StartSelection();

                // The view is saved while the shapes still exist and restored after the rollback,
                // so the navigator's captured state is reapplied once they are gone.
                _viewNavigator.Save(_uiDoc);

                t.RollBack();

                _viewNavigator.Restore();

                return reference;
            }
        }

        private Reference ExitWithMessage()
        {
            var manager = IoCContainer.ResolveMain<IMultiLangManager>();

            var message = manager.GetValue(MultiLangKey.LicMessageLicenseMissing);

            TaskDialog.Show("Era Topo", message);

            return null;
        }

        private bool CheckCount() => _boundingBoxElements.Any();

        private Reference StartSelection()
        {
            var allowedIds = GetAllowedIds();

            var manager = IoCContainer.ResolveMain<IMultiLangManager>();

            var text = manager.GetValue(MultiLangKey.AddLinesPickCloud);

            try
            {
                // Only faces of the created shapes pass the filter. Cancelling the pick throws,
                // and any exception from the pick or the mapping yields null.
                var reference = _selection.PickObject(
                    ObjectType.Face,
                    _filtersFactory.GetAddLinesCADBoundingBoxSelectionFilter(allowedIds), text);

                return GetFinalReference(reference);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The picked face belongs to a created shape, so this finds the wrapper owning that shape
        /// id and returns the wrapper's own Reference, not the shape's. It returns null if no
        /// wrapper matches.
        /// </summary>
        private Reference GetFinalReference(Reference reference)
        {
            var boxElement = _boundingBoxElements
                .FirstOrDefault(x => x.DirShapeIds.Contains(reference.ElementId));

            if (boxElement == null)
            {
                return null;
            }

            return boxElement.Reference;
        }

        private IList<ElementId> GetAllowedIds()
        {
            return _boundingBoxElements
                .SelectMany(s => s.DirShapeIds)
                .ToList();
        }

        private void CreateBoxes()
        {
            foreach (var element in _boundingBoxElements)
            {
                element.Create();
            }

            // Regenerating makes the new shapes' geometry available before the pick starts.
            _doc.Regenerate();
        }

        private void GetBoundingBoxElementsList()
        {
            if (_boundingBoxElements == null)
            {
                _boundingBoxElements = CreateBoundingBoxElements();
            }
        }
        
        /// <summary>
        /// Host imports come first, then those of each loaded link. Link imports go through
        /// CreateLinkReference so their reference points through the link instance. Wrappers
        /// reporting IsValid false are dropped, so the list may be shorter than the number of
        /// imports.
        /// </summary>
        private IList<BoundingBoxElement> CreateBoundingBoxElements()
        {
            var returnValue = new List<BoundingBoxElement>();

            var boundingBoxElements = CollectImportInstancesInDocument(_doc)
                .Select(s => new BoundingBoxElement(_uiDoc, s))
                .Where(x => x.IsValid)
                .ToList();

            returnValue.AddRange(boundingBoxElements);

            foreach (var revitLinkInstance in CollectRevitLinkInstances())
            {
                var boundingBoxLinkElements = CollectImportInstancesInDocument(revitLinkInstance.GetLinkDocument())
                    .Select(s => s.CreateLinkReference(revitLinkInstance))
                    .Select(s => new BoundingBoxElement(_uiDoc, s))
                    .Where(x => x.IsValid)
                    .ToList();

                returnValue.AddRange(boundingBoxLinkElements);
            }

            return returnValue;
        }

        private IList<RevitLinkInstance> CollectRevitLinkInstances()
        {
            // Links whose document is not loaded return null from GetLinkDocument and are skipped.
            return new FilteredElementCollector(_doc)
                .OfClass(typeof(RevitLinkInstance))
                .Cast<RevitLinkInstance>()
                .Where(x => x.GetLinkDocument() != null)
                .ToList();
        }

        private IList<Reference> CollectImportInstancesInDocument(Document doc)
        {
            var collector = new FilteredElementCollector(doc).OfClass(typeof(ImportInstance))
                .Where(IsLoaded);

            var references = collector
                .Select(s => new Reference(s))
                .ToList();

            return references;
        }

        /// <summary>
        /// The element's type is read from the element's own document, which for link imports is
        /// the link document. Types that are not external file references are rejected. Of the
        /// linked-file statuses, only Loaded, ReloadedFromPath, Overwritten and ReloadingFromPath
        /// count as loaded.
        /// </summary>
        private bool IsLoaded(Element element)
        {
            var type = element.Document.GetElement(element.GetTypeId());

            if (type.IsExternalFileReference() is false)
                return false;

            var status = type.GetExternalFileReference().GetLinkedFileStatus();

            if (status.Equals(LinkedFileStatus.Loaded)
                || status.Equals(LinkedFileStatus.ReloadedFromPath)
                || status.Equals(LinkedFileStatus.Overwritten)
                || status.Equals(LinkedFileStatus.ReloadingFromPath))
                return true;

            return false;
        }

        /// <summary>
        /// Requires an active UI document; all four fields come from the same one.
        /// </summary>
        private void Initialise(UIApplication uiApp)
        {
            _doc = uiApp.ActiveUIDocument.Document;
            _uiDoc = uiApp.ActiveUIDocument;
            _uiApp = uiApp;
            _selection = uiApp.ActiveUIDocument.Selection;
        }
    }
}
