/*
 * Lets the user pick a CAD element by wrapping each collected visible CAD element in a temporary
 * box shape and prompting for a point on one of the boxes. Select first collects the elements and
 * stops with a message if there are none. Otherwise it creates the boxes inside a transaction,
 * runs the pick filtered to those box ids, and maps the picked box back to its CAD element
 * reference. It then rolls the transaction back so the boxes never remain in the model. Init must
 * run before Select, because Select relies on the document fields that Init sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    internal class CadElementCadSelector : ICadSelector
    {
        private readonly ICadElementsManager _cadElementsManager;
        private readonly IViewNavigator _viewNavigator;
        private readonly IFiltersFactory _filtersFactory;
        private Autodesk.Revit.UI.UIApplication? _uiApp;
        private Document _doc;
        private UIDocument _uiDoc;


        public CadElementCadSelector(ICadElementsManager cadElementsManager, IViewNavigator viewNavigator, IFiltersFactory filtersFactory)
        {
            _cadElementsManager = cadElementsManager;
            _filtersFactory = filtersFactory;
            _viewNavigator = viewNavigator;
        }

        /// <summary>
        /// Sets _doc and _uiDoc from the active UI document, which Select needs.
        /// </summary>
        public void Init(UIApplication uiApp)
        {
            _uiApp = uiApp;
            _doc = uiApp.ActiveUIDocument.Document;
            _uiDoc = uiApp.ActiveUIDocument;
        }

        public Autodesk.Revit.DB.Reference? Select()
        {
            Autodesk.Revit.DB.Reference? reference;
            DefineCadElements();
            if (!CheckCount())
            {
                return ExitWithMessage();
            }

            // The boxes exist only inside this transaction. RollBack removes them, and any view
            // hiding done while creating them, whether or not the user picked anything.
            using (Autodesk.Revit.DB.Transaction t = new Transaction(_doc))
            {
                t.Start("boundingbox");
                var boxIds = CreateBoxesAroundCadElements();
                Autodesk.Revit.DB.Reference? Reference = StartSelection(boxIds);

                // The view state is saved after the pick and before the rollback, then restored
                // once the rollback is done.
                _viewNavigator.Save(_uiDoc);

                t.RollBack();

                _viewNavigator.Restore();

                reference = Reference;
            }

            return reference;
        }

        private Autodesk.Revit.DB.Reference? StartSelection(IList<ElementId> boxIds)
        {
            string message = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.SelectElement);
            try
            {
                // PointOnElement picking is limited by the filter to the box ids just created.
                // Cancelling the pick, or any other failure, returns null.
                var reference = _uiDoc.Selection.PickObject(ObjectType.PointOnElement,
                    _filtersFactory.GetAddLinesCADBoundingBoxSelectionFilter(boxIds), message);
                return GetFinalReference(reference);
            }
            catch
            {
                return null;
            }
        }

        private Autodesk.Revit.DB.Reference GetFinalReference(Autodesk.Revit.DB.Reference reference)
        {
            // The picked reference points at a box DirectShape, and the manager turns that id back
            // into the CAD element's reference.
            return _cadElementsManager.GetReferenceFromDirectShape(reference.ElementId);
        }

        private IList<ElementId> CreateBoxesAroundCadElements()
        {
            var directShapes = _cadElementsManager.CreateBoxes();
            // Regenerates so the new shapes are up to date in the model before the user is asked
            // to pick.
            _doc.Regenerate();
            return directShapes;
        }

        private bool CheckCount()
        {
            return _cadElementsManager.IsAny();
        }

        private Autodesk.Revit.DB.Reference? ExitWithMessage()
        {
            string message = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.CadElementsNotExist);
            // Shown when the collect step found no CAD elements. The caller then gets null, and no
            // transaction is opened.
            TaskDialog.Show("Ошибка", message);
            return null;
        }

        private void DefineCadElements()
        {
            _cadElementsManager.CollectVisibleCadElements();
        }
    }
}
