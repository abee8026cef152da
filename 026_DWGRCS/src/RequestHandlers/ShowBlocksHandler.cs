/*
 * Draws a colored bounding box in the active view for each block in MainViewModel.lstRes. Execute
 * records the open printable views and the document, then works inside one transaction group.
 * SetVisibleCategory first makes Generic Model visible in those views, and a second transaction
 * then draws all boxes; Assimilate merges both into a single undo step. Blocks that share a name
 * share a color.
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
    public class ShowBlocksHandler : IExternalEventHandler
    {
        private Document? _doc = null;
        private UIDocument? _uidoc = null;
        private List<View>? _viewList = null;

        public ShowBlocksHandler()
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
                using TransactionGroup tg = new TransactionGroup(_doc, "Show Blocks");
                tg.Start();
                using (Transaction t = new Transaction(_doc))
                {
                    // Runs before t.Start because SetVisibleCategory opens and commits its own
                    // transaction, and only one transaction can be open at a time.
                    SetVisibleCategory();
                    FailureHandlingOptions failOpt = t.GetFailureHandlingOptions();
                    failOpt.SetForcedModalHandling(false);
                    t.SetFailureHandlingOptions(failOpt);

                    t.Start("Show Blocks");
                    // Distinct names in first-seen order give each name an index into lstColors:
                    // for names A, B, A the array is [A, B], so both A blocks get lstColors[0] and
                    // B gets lstColors[1].
                    string[] names = MainViewModel.lstRes.Select(item => item.Name).Distinct().ToArray();
                    foreach (clBlocks cl in MainViewModel.lstRes)
                    {
                        int foundName = 0;
                        for (int i = 0; i < names.Length; i++)
                        {
                            if (names[i] == cl.Name)
                            {
                                foundName = i;
                            }
                        }
                        // With fewer colors than names, the remaining names fall back to blue;
                        // three names and two colors leave the third name blue.
                        if(MainViewModel.lstColors.Count > foundName)
                        {
                            cl.ShapeColor = MainViewModel.lstColors[foundName];
                        }
                        else
                        {
                            cl.ShapeColor = new Color(0,0,255);
                        }
                        cl.DrawBoundingBox(_doc, MainViewModel.RevitVersion, _doc.ActiveView);
                    }
                    t.Commit();
                }
                tg.Assimilate();
            }
            catch (Exception ex)
            {
                // Disposing the unfinished group rolls back whatever was already committed inside
                // it.
                TaskDialog.Show("Show Blocks", ex.Message);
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
                    // A view template would control category visibility, so it is detached before
                    // Generic Model is unhidden; the elements already in that category are then
                    // hidden, so only Generic Model elements created afterwards appear.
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
            // Keeps only views open in a window, excluding templates and non-printable views; ids
            // that resolve to no element are dropped.
            var views = _uidoc!.GetOpenUIViews().Select(x => x.ViewId).Select(_doc!.GetElement).Where(x => x is not null).Cast<View>().Where(x => !x.IsTemplate).Where(x => x.CanBePrinted).ToList();

            return views;
        }

        public string GetName()
        {
            return "ShowBlocks";
        }
    }
}
