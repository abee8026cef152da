/*
 * Lets the user pick a CAD element by clicking temporary boxes drawn around the visible CAD
 * elements. Init stores the active document and must run before Select. Select asks the elements
 * manager to collect visible CAD elements and, if there are none, shows a message and returns
 * null. Otherwise it creates the boxes inside a transaction and lets the user pick one, then maps
 * the picked box back to a CAD reference. Finally it saves the view state, rolls the transaction
 * back so the boxes vanish, and restores the view.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadSelectorNS.CadElementsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.CadSelectorNS
{
    internal class CadElementCadSelector : ICadSelector
    {
        private readonly ICadElementsManager _cadElementsManager;
        private readonly IViewNavigator _viewNavigator;
        private readonly IFiltersFactory _filtersFactory;
        private UIApplication _uiApp;
        private Document _doc;
        private UIDocument _uiDoc;

        public CadElementCadSelector(ICadElementsManager cadElementsManager, IViewNavigator viewNavigator, IFiltersFactory filtersFactory)
        {
            _cadElementsManager = cadElementsManager;
            _filtersFactory = filtersFactory;
            _viewNavigator = viewNavigator;
        }

        public void Init(UIApplication uiApp)
        {
            _uiApp = uiApp;
            _doc = uiApp.ActiveUIDocument.Document;
            _uiDoc = uiApp.ActiveUIDocument;
        }

        public Reference Select()
        {
            DefineCadElements();
            if (!CheckCount()) return ExitWithMessage();
            // The transaction is only scratch space: it is never committed, and disposal at the
            // end of the method closes it.
            using var transaction = new Transaction(_doc);
            transaction.Start("Selecting cad line");
            var boxIds = CreateBoxesAroundCadElements();
            var finalRef = StartSelection(boxIds);
            _viewNavigator.Save(_uiDoc);
            transaction.RollBack();
            _viewNavigator.Restore();
            return finalRef;
        }

        private Reference StartSelection(IList<ElementId> boxIds)
        {
            var message = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.SelectCad);
            try
            {
                // Only the given box ids pass the filter; cancelling the pick or any other
                // exception makes this method return null, which Select passes on.
                var reference = _uiDoc.Selection.PickObject(ObjectType.Element, _filtersFactory.GetAddLinesCADBoundingBoxSelectionFilter(boxIds), message);
                return GetFinalReference(reference);
            }
            catch
            {
                return null;
            }
        }

        private Reference GetFinalReference(Reference reference)
        {
            // The picked element is one of the DirectShape boxes, and the manager maps its id back
            // to the CAD element reference.
            return _cadElementsManager.GetReferenceFromDirectShape(reference.ElementId);
        }
        private IList<ElementId> CreateBoxesAroundCadElements()
        {
            var ids = _cadElementsManager.CreateBoxes();
            // Regenerating makes the new boxes part of the model so they can be picked.
            _doc.Regenerate();
            return ids;
        }

        private bool CheckCount()
        {
            return _cadElementsManager.IsAny();
        }

        private Reference ExitWithMessage()
        {
            var message = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.NoCADSelected);
            TaskDialog.Show("UTET", message);
            return null;
        }

        private void DefineCadElements()
        {
            _cadElementsManager.CollectVisibleCadElements();
        }
    }
}
