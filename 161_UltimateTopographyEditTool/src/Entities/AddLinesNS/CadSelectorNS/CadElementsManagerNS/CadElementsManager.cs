/*
 * Builds a cached list of the CAD elements visible in the active document, then maps between those
 * elements, the DirectShape boxes drawn for them on open views, and their Revit references. Calls
 * must come in order: Init stores the application and clears the cache, CollectVisibleCadElements
 * fills it, and the other methods read it. Layer selection and hide requests are forwarded to the
 * CadElement whose reference matches.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS.MVVM.ViewModel;


namespace UltimateTopographyEditTool.Entities.AddLinesNS.CadSelectorNS.CadElementsManagerNS
{
    internal class CadElementsManager : ICadElementsManager
    {
        private readonly ICadVisibilityDefiner _cadVisibilityDefiner;

        private IList<CadElement> _cadElements;
        private UIApplication _uiApp;
        private Document _doc;
        private UIDocument _uiDoc;


        public void Init(UIApplication uiApplication)
        {
            _uiApp = uiApplication;
            _uiDoc = uiApplication.ActiveUIDocument;
            _doc = uiApplication.ActiveUIDocument.Document;
            // Clearing the cache makes the next CollectVisibleCadElements run a fresh collection
            // for the newly active document.
            _cadElements = null;
        }

        public CadElementsManager(ICadVisibilityDefiner cadVisibilityDefiner)
        {
            _cadVisibilityDefiner = cadVisibilityDefiner;
        }

        public void CollectVisibleCadElements()
        {
            // Collection runs once per Init; later calls keep the existing list even if visibility
            // has changed.
            if (_cadElements == null)
                _cadElements = GetCadElements();
        }

        private IList<CadElement> GetCadElements()
        {
            using (TransactionGroup tg = new(_doc))
            {
                // The visibility definer may change the model while it works, and rolling back the
                // group discards those changes but keeps the returned list.
                tg.Start("Temp CAD visibility stuff");
                IList<CadElement> cadElements = _cadVisibilityDefiner.DefineVisibility(_uiApp);
                tg.RollBack();
                return cadElements;
            }
        }

        public bool IsAny()
            => _cadElements?.Any() ?? false;

        /// <summary>
        /// Must run after CollectVisibleCadElements; the result is every box id from every element,
        /// flattened into one list.
        /// </summary>
        public IList<ElementId> CreateBoxes()
        {
            IList<View> revitViews = GetOpenedViews();
            List<ElementId> directShapeIds = new List<ElementId>();

            foreach (CadElement cadElement in _cadElements)
            {
                IList<ElementId> ids = cadElement.CreateBoxOnEveryView(revitViews);
                directShapeIds.AddRange(ids);
            }

            return directShapeIds;
        }

        public Reference GetReferenceFromDirectShape(ElementId referenceElementId)
        {
            // A DirectShape id that belongs to no collected element yields default, which is null
            // for Reference.
            CadElement cadElement = _cadElements.FirstOrDefault(x => x.DirectcShapesIds.Contains(referenceElementId));
            if (cadElement is not null)
                return cadElement.Reference;
            else
                return default;
        }

        IList<ListViewElement> ICadElementsManager.GetLayerListViewElements(Reference reference)
        {
            CadElement cadElement = _cadElements.FirstOrDefault(x => AreEqualReference(x.Reference, reference));
            // An unmatched reference gives an empty list, so callers never receive null here.
            if(cadElement is null)
                return new List<ListViewElement>(); 

            IList<ListViewElement> listElements = cadElement.CollectListViewElements();
            return listElements;
        }

        public void UnselectCurrentLayersAndSetNew(Reference reference, IList<ElementId> selectedLayerIds)
        {
            CadElement cadElement = GetCadElementByReference(reference);
            // An unknown reference is ignored silently, and the same holds for RehideElements and
            // HideAllElements.
            if (cadElement is null)
                return;

            cadElement.ChangeLayersSelection(selectedLayerIds);
        }

        private CadElement GetCadElementByReference(Reference reference)
        {
            return _cadElements.FirstOrDefault(x => AreEqualReference(x.Reference, reference));
        }

        public void RehideElements(Reference cadReference)
        {
            CadElement cadElement = GetCadElementByReference(cadReference);
            if (cadElement is null)
                return;

            cadElement.RehideElements();
        }

        public void HideAllElements(Reference cadReference)
        {
            CadElement cadElement = GetCadElementByReference(cadReference);
            if (cadElement is null)
                return;

            cadElement.HideAllElements();
        }

        /// <summary>
        /// Two distinct Reference objects match when both their ElementId and LinkedElementId are
        /// equal, so a reference picked again to the same element still finds its cached entry.
        /// </summary>
        private bool AreEqualReference(Reference firstReference, Reference secondReference)
        {
            bool areEqualElementIds = firstReference.ElementId.Equals(secondReference.ElementId);
            bool areEqualLinkedIds = firstReference.LinkedElementId.Equals(secondReference.LinkedElementId);
            if (areEqualElementIds && areEqualLinkedIds)
                return true;
            else
                return false;
        }

        private IList<View> GetOpenedViews()
        {
            IList<UIView> uiViews = _uiDoc.GetOpenUIViews();
            // Each open UI view id is resolved in the document; OfType<View> drops any result that
            // is not a View.
            IList<View> revitViews = uiViews.Select(s => s.ViewId).Select(s => _doc.GetElement(s)).OfType<View>().ToList();
            return revitViews;
        }
    }
}
