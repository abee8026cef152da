/*
 * Erases from the document every block in MainViewModel.lstBlocks whose name matches
 * MainViewModel.BlockForSelection, then removes those blocks from lstShown. Execute records the
 * open printable views and the document and runs the Generic Model visibility pass in its own
 * transaction. It then does the erasing in a second transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DWGR;
using DWGRCS.MVVM.VM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DWGRCS.RequestHandlers
{
    public class ShowButtonOffHandler : IExternalEventHandler
    {
        private Document? _doc = null;
        private UIDocument? _uidoc = null;
        private List<View>? _viewList = null;

        public ShowButtonOffHandler()
        {
        }

        public void Execute(UIApplication uiapp)
        {
            _uidoc = uiapp.ActiveUIDocument;
            _doc = _uidoc.Document;
            _viewList = CollectViews();
            ViewModelManager.SetDocument(_doc);

            try
            {
                using (Transaction t = new Transaction(_doc))
                {
                    // Must come before t.Start because it commits its own transaction.
                    SetVisibleCategory();
                    FailureHandlingOptions failOpt = t.GetFailureHandlingOptions();
                    failOpt.SetForcedModalHandling(false);
                    t.SetFailureHandlingOptions(failOpt);

                    t.Start("Showing Off");
                    // Erases every block named like the selected block; the shown list is changed
                    // after commit, not the list being iterated, so the loop stays valid.
                    List<clBlocks> erased = new List<clBlocks>();
                    foreach (clBlocks cl in MainViewModel.lstBlocks)
                    {
                        // Matching is by name only, so every copy of the selected block's
                        // definition is erased, not just the selected one.
                        bool found = MainViewModel.BlockForSelection.Name == cl.Name;
                        if(found)
                        {
                            cl.EraseBlock(_doc);
                            erased.Add(cl);
                        }
                    }
                    t.Commit();
                    foreach (clBlocks b in erased)
                        MainViewModel.lstShown.Remove(b);
                }
            }
            catch (Exception ex)
            {
                // A failure before commit leaves lstShown untouched, since the removal loop runs
                // only after t.Commit.
                TaskDialog.Show("Showing Off", ex.Message);
            }
        }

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
                    // Detaching the template lets the category be unhidden here; the existing
                    // Generic Model elements are then hidden, so only ones created later show.
                    view.ViewTemplateId = ElementId.InvalidElementId;
                    view.SetCategoryHidden(new ElementId(BuiltInCategory.OST_GenericModel), false);
                    view.HideElements(new FilteredElementCollector(_doc, view.Id)
                        .OfCategory(BuiltInCategory.OST_GenericModel)
                        .ToElementIds());
                });
                t.Commit();
            }
        }

        private List<Autodesk.Revit.DB.View> CollectViews()
        {
            // Collects the views of open windows, skipping ids that resolve to nothing, templates
            // and views that cannot be printed.
            var views = _uidoc!.GetOpenUIViews().Select(x => x.ViewId).Select(_doc!.GetElement).Where(x => x is not null).Cast<View>().Where(x => !x.IsTemplate).Where(x => x.CanBePrinted).ToList();

            return views;
        }

        public string GetName()
        {
            return "ShowButtonOff";
        }
    }
}
