/*
 * Runs a repeated pick loop in Revit and marks the chosen blocks by drawing blue bounding boxes.
 * Execute first makes the Generic Model category visible in the open printable views. It then
 * keeps asking the user to pick an element that passes clSelectImportInstanceFilter, running each
 * pick inside its own transaction. MainSelection adds the picked block's whole name group to
 * MainViewModel.lstRes and lstShown, or takes out entries already there that match the pick. When
 * a pick ends in an exception, Data.EscSender decides whether to pick again, add or erase a name
 * group chosen in the list, choose a family, or leave the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DWGR;
using DWGRCS.Common;
using DWGRCS.Common.Filters;
using DWGRCS.MVVM.Models;
using DWGRCS.MVVM.VM;


namespace DWGRCS.RequestHandlers;

public class BlocksSelectionHandler : IExternalEventHandler
{
    /// <summary>
    /// These three fields are filled at the start of Execute and read by MainSelection,
    /// SetVisibleCategory and CollectViews, so those helpers work only after Execute has set them.
    /// </summary>
    Document _doc;
    UIDocument _uidoc;
    List<View> _viewList;

    public void Execute(UIApplication uiapp)
    {
        MainViewModel.IsSelectBlockRunning = true;
        _uidoc = uiapp.ActiveUIDocument;
        _doc = _uidoc.Document;
        // The views are collected before SetVisibleCategory runs, because that method walks this
        // list.
        _viewList = CollectViews();
        ViewModelManager.SetDocument(_doc);

        try
        {
            SetVisibleCategory();
            while (true)
            {
                // The waiting flag is raised again on every pass, since some exit branches clear
                // it before leaving.
                MainViewModel.IsWaiting = true;

                try
                {
                    using Transaction g = new Transaction(_doc);
                    // Forced modal failure handling is turned off so that failures raised on
                    // commit are not forced into a modal dialog; the same setup is repeated for
                    // each transaction below.
                    FailureHandlingOptions failOpt = g.GetFailureHandlingOptions();
                    failOpt.SetForcedModalHandling(false);
                    g.SetFailureHandlingOptions(failOpt);
                    g.Start("DWGImportsRules_AddAndRemoveItems");

                    // MainSelection blocks on PickObject; any exception from it or from the steps
                    // below skips Commit and goes to the catch. The using declaration disposes
                    // this transaction before the catch opens its own.
                    MainSelection();
                    // The count is of distinct names, not entries: three entries named A, A and B
                    // give 2.
                    int selectedBlocks = MainViewModel
                        .lstRes
                        .Select(m => m.Name)
                        .Distinct()
                        .Count();
                    ViewModelManager.SetSelectedBlocks(selectedBlocks);                   

                    ViewModelManager.SetSelectedElemantsInListBox();

                    // The OK button is enabled only while at least one block is in lstRes.
                    bool lstBlocksAreNotEmpty = MainViewModel.lstRes != null && MainViewModel.lstRes.Count > 0;
                    if (lstBlocksAreNotEmpty)
                    {
                        ViewModelManager.SetOkButton(true);
                    }
                    else
                    {
                        ViewModelManager.SetOkButton(false);
                    }

                    ViewModelManager.UpdateAttributeGrid();

                    g.Commit();
                }
                catch (Exception)
                {
                    // The exception itself is ignored; the next step depends only on
                    // Data.EscSender. User means pick again.
                    bool userCanceled = Data.EscSender.Equals(EscSender.User);
                    if (userCanceled)
                    {
                        continue;                       
                    }

                    // Every block in lstBlocks whose name equals BlockForSelection.Name is drawn
                    // blue and appended. EscSender is then reset to User, so none of the later
                    // checks in this catch match and the loop returns to picking.
                    bool selectListIsOn = Data.EscSender.Equals(EscSender.SelectListOn);
                    if (selectListIsOn)
                    {
                        MainViewModel.IsWaiting = true;

                        using var g = new Transaction(_doc);
                        FailureHandlingOptions failOpt = g.GetFailureHandlingOptions();
                        failOpt.SetForcedModalHandling(false);
                        g.SetFailureHandlingOptions(failOpt);
                        g.Start("DWGImportsRules_AddAndRemoveItems");

                        foreach (clBlocks itemTest in MainViewModel.lstBlocks)
                        {
                            bool blockFromSelectionHaveThisName = MainViewModel.BlockForSelection.Name == itemTest.Name;
                            if (blockFromSelectionHaveThisName)
                            {
                                itemTest.ShapeColor = new Color(0, 0, 255);
                                itemTest.DrawBoundingBox(_doc, MainViewModel.RevitVersion, _doc.ActiveView);

                                MainViewModel.lstRes.Add(itemTest);
                            }
                        }
                        // Distinct collapses entries that were already present before the append
                        // above.
                        MainViewModel.lstRes = MainViewModel
                            .lstRes
                            .Distinct()
                            .ToList();

                        g.Commit();

                        var selectedBlocks = MainViewModel
                            .lstRes
                            .Select(m => m.Name)
                            .Distinct()
                                  .Count();
                        ViewModelManager.SetSelectedBlocks(selectedBlocks);
                        Data.EscSender = EscSender.User;

                        bool lstBlocksAreNotEmpty = MainViewModel.lstRes != null && MainViewModel.lstRes.Count > 0;
                        if (lstBlocksAreNotEmpty)
                        {
                            ViewModelManager.SetOkButton(true);
                        }
                        else
                        {
                            ViewModelManager.SetOkButton(false);
                        }

                        ViewModelManager.UpdateAttributeGrid();
                    }

                    // This mirrors the add branch but erases the drawn boxes of the named group.
                    // List.Remove drops only the first matching entry, and the Distinct pass that
                    // follows collapses any repeat left behind.
                    bool selectListIsOff = Data.EscSender.Equals(EscSender.SelectListOff);
                    if (selectListIsOff)
                    {
                        MainViewModel.IsWaiting = true;

                        using var g = new Transaction(_doc);
                        FailureHandlingOptions failOpt = g.GetFailureHandlingOptions();
                        failOpt.SetForcedModalHandling(false);
                        g.SetFailureHandlingOptions(failOpt);
                        g.Start("DWGImportsRules_AddAndRemoveItems");

                        foreach (clBlocks itemTest in MainViewModel.lstBlocks)
                        {
                            bool blockFromSelectionHaveThisName = MainViewModel.BlockForSelection.Name == itemTest.Name;
                            if (blockFromSelectionHaveThisName)
                            {
                                itemTest.EraseBlock(_doc);
                                MainViewModel.lstRes.Remove(itemTest);
                            }
                        }

                        MainViewModel.lstRes = MainViewModel
                            .lstRes
                            .Distinct()
                            .ToList();

                        g.Commit();

                        var selectedBlocks = MainViewModel
                            .lstRes
                            .Select(m => m.Name)
                            .Distinct()
                                  .Count();
                        ViewModelManager.SetSelectedBlocks(selectedBlocks);
                        Data.EscSender = EscSender.User;

                        bool lstBlocksAreNotEmpty = MainViewModel.lstRes != null && MainViewModel.lstRes.Count > 0;
                        if (lstBlocksAreNotEmpty)
                        {
                            ViewModelManager.SetOkButton(true);
                        }
                        else
                        {
                            ViewModelManager.SetOkButton(false);
                        }

                        ViewModelManager.UpdateAttributeGrid();
                    }

                    // Close ends the loop and Execute returns with the waiting flag cleared.
                    bool weClose = Data.EscSender.Equals(EscSender.Close);
                    if (weClose)
                    {
                        MainViewModel.IsWaiting = false;
                        break;
                    }

                    // This also ends the loop, but it first re-enables Apply and the radio
                    // buttons.
                    bool weOpenAgain = Data.EscSender.Equals(EscSender.SelectBlocksButton);
                    if (weOpenAgain)
                    {
                        ViewModelManager.SetApply(true);
                        ViewModelManager.SetRadionButtons(true);

                        Data.EscSender = EscSender.User;
                        MainViewModel.IsWaiting = false;
                        break;
                    }


                    // Family selection runs with the active UI document, the select-blocks buttons
                    // are enabled, and then picking resumes.
                    bool selectNewFamily = Data.EscSender.Equals(EscSender.SelectFamily);
                    if (selectNewFamily)
                    {
                        ViewModelManager.SelectFamily1(_uidoc);
                        ViewModelManager.SetSelectBlocksButtonEnabled(true);
                        ViewModelManager.SetSelectBlocksButtons(true);

                        Data.EscSender = EscSender.User;
                        MainViewModel.IsWaiting = true;
                        ViewModelManager.UpdateAttributeGrid();
                        continue;
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }
    void MainSelection()
    {
        // The picked reference's stable representation is matched below against each block's
        // UniqID with a substring test.
        var acquireItem = _uidoc.Selection.PickObject(ObjectType.Element, new clSelectImportInstanceFilter(_doc));

        // When GetSelectedFamily returns -10, the pick is not applied; only a dialog with the
        // File3 texts is shown.
        bool weDontSelectFamily = ViewModelManager.GetSelectedFamily() == -10;
        if (weDontSelectFamily)
        {
            var taskDialog = new TaskDialog(File3.Location)
            {
                MainInstruction = File3.Line1,
                MainContent = File3.Line2
            };
            taskDialog.Show();
        }
        else
        {
            var itemsFromList = MainViewModel.lstBlocks.Where(m => acquireItem.ConvertToStableRepresentation(_doc).Contains(m.UniqID)).ToList();
            bool weAlreadySurePickedInstanceExist = itemsFromList.Count > 0;
            if (weAlreadySurePickedInstanceExist)
            {
                // If the pick matches a block named X, the list is widened to every lstBlocks
                // entry named X, so a whole name group is taken at once.
                var president = itemsFromList.FirstOrDefault().Name;
                itemsFromList = MainViewModel
                    .lstBlocks
                    .Where(m => m.Name == president)
                    .ToList();
            }

            // Entries already in lstRes that match the pick are erased and removed from lstRes,
            // lstShown and the new group, so they are not added back below. Other members of the
            // same name group stay in the group.
            var itemsToRemove = MainViewModel
                .lstRes
                .Where(m => acquireItem.ConvertToStableRepresentation(_doc).Contains(m.UniqID))
                .ToList();
            foreach (var itemToRemove in itemsToRemove)
            {
                itemToRemove.EraseBlock(_doc);
                MainViewModel.lstRes.Remove(itemToRemove);
                MainViewModel.lstShown.Remove(itemToRemove);

                itemsFromList.Remove(itemToRemove);
            }

            MainViewModel.lstRes.AddRange(itemsFromList);
            MainViewModel.lstShown.AddRange(itemsFromList);

            var activeView = _doc.ActiveView;
            // Each box is drawn in its own SubTransaction, which needs the transaction opened in
            // Execute to be running.
            for (int i = 0; i <= itemsFromList.Count - 1; i++)
            {
                var subT = new SubTransaction(_doc);
                subT.Start();

                itemsFromList[i].ShapeColor = new Color(0, 0, 255);
                itemsFromList[i].DrawBoundingBox(_doc, MainViewModel.RevitVersion, activeView);

                subT.Commit();
            }
        }
    }
    void SetVisibleCategory()
    {
        using var g = new Transaction(_doc);
        g.Start("ChangeVisibility");

        _viewList.ForEach(view =>
        {
            // Views in temporary hide/isolate mode are left untouched.
            bool viewModeIsTemporaryHiddenIsolate = view.IsInTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
            if (viewModeIsTemporaryHiddenIsolate)
            {
                return;
            }

            // Despite its name, this flag is true when the Generic Model category is not hidden;
            // such views are skipped.
            bool blocksAreAlreadySelected = !view.GetCategoryHidden(new ElementId(BuiltInCategory.OST_GenericModel));
            if (blocksAreAlreadySelected)
            {
                return;
            }

            // The template is detached before the change, because a template can lock category
            // visibility and block the change below.
            view.ViewTemplateId = ElementId.InvalidElementId;

            view.SetCategoryHidden(new ElementId(BuiltInCategory.OST_GenericModel), false);
            // The category is switched on, but the Generic Model elements the view-scoped
            // collector returns are hidden one by one, so those existing elements stay out of
            // sight.
            view.HideElements(new FilteredElementCollector(_doc, view.Id)
                                                 .OfCategory(BuiltInCategory.OST_GenericModel)
                                                 .ToElementIds());
        });

        g.Commit();
    }
    List<View> CollectViews()
    {
        // Open UI views are mapped to their View elements, keeping only printable, non-template
        // views.
        var temp = _uidoc.GetOpenUIViews()
            .Select(ur => ur.ViewId)
            .Select(_doc.GetElement)
            .Where(v => v is View)
            .Cast<View>()
            .Where(v => v.CanBePrinted)
            .Where(v => !v.IsTemplate)
            .ToList();

        return temp;
    }
    public string GetName()
    {
        // Revit reads this name for the external event handler; the text comes from File3.Line3.
        return File3.Line3;
    }
}
