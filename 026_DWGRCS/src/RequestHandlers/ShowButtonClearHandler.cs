/*
 * Removes every block listed in MainViewModel.lstShown from the document, empties that list, and
 * then regenerates. Before erasing, it runs the same Generic Model visibility pass as the other
 * handlers on the open printable views, in its own transaction. It does not call
 * ViewModelManager.SetDocument and works on the active document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DWGRCS.MVVM.VM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DWGRCS.RequestHandlers
{
    public class ShowButtonClearHandler : IExternalEventHandler
    {
        private Document? _doc = null;
        private UIDocument? _uidoc = null;
        private List<View>? _viewList = null;

        public ShowButtonClearHandler()
        {
        }

        public void Execute(UIApplication uiapp)
        {
            _uidoc = uiapp.ActiveUIDocument;
            _doc = _uidoc.Document;
            _viewList = CollectViews();

            try
            {
                using (Transaction t = new Transaction(_doc))
                {
                    // Called before t.Start because it commits its own transaction first.
                    SetVisibleCategory();
                    FailureHandlingOptions failOpt = t.GetFailureHandlingOptions();
                    failOpt.SetForcedModalHandling(false);
                    t.SetFailureHandlingOptions(failOpt);

                    t.Start("Show Blocks");
                    foreach (DWGR.clBlocks cl in MainViewModel.lstShown)
                    {
                        cl.EraseBlock(_doc);
                    }
                    MainViewModel.lstShown = new List<DWGR.clBlocks>();
                    t.Commit();

                    // Regenerate needs an open transaction, so a separate one follows the
                    // committed erase to refresh the document.
                    Autodesk.Revit.DB.Transaction tr = new Autodesk.Revit.DB.Transaction(_doc, "Regenerate");
                    tr.Start();
                    _doc.Regenerate();
                    tr.Commit();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one inside SetVisibleCategory, is shown in a dialog
                // titled like the erase transaction.
                TaskDialog.Show("Show Blocks", ex.Message);
            }
        }

        private void MainSelection()
        {

        }

        /// <summary>
        /// Shows Generic Model in each open printable view but hides the elements already there;
        /// views in temporary hide/isolate are skipped, and a view loses its template only where
        /// Generic Model was hidden.
        /// </summary>
        private void SetVisibleCategory()
        {
            using (Transaction t = new Transaction(_doc))
            {
                t.Start("Set visible category");
                _viewList!.ForEach(view =>
                {
                    if (view.IsInTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate))
                        return;
                    if (!view.GetCategoryHidden(new ElementId(BuiltInCategory.OST_GenericModel)))
                        return;
                    view.ViewTemplateId = ElementId.InvalidElementId;
                    view.SetCategoryHidden(new ElementId(BuiltInCategory.OST_GenericModel), false);
                    // The hidden ids are collected at this moment, so Generic Model elements
                    // created later in this view stay visible.
                    view.HideElements(new FilteredElementCollector(_doc, view.Id)
                        .OfCategory(BuiltInCategory.OST_GenericModel)
                        .ToElementIds());
                });
                t.Commit();
            }
        }

        private List<Autodesk.Revit.DB.View> CollectViews()
        {
            // Open UI views are resolved to View elements; ids that resolve to nothing, templates
            // and views that cannot be printed are dropped.
            var views = _uidoc!.GetOpenUIViews().Select(x => x.ViewId).Select(_doc!.GetElement).Where(x => x is not null).Cast<View>().Where(x => !x.IsTemplate).Where(x => x.CanBePrinted).ToList();

            return views;
        }

        public string GetName()
        {
            return "ShowButtonClear";
        }
    }
}
