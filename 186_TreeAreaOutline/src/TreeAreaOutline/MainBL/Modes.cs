/*
 * Static mode routines that run each step of the tree outline tool against the active Revit
 * document, sharing all state through GlobalSettings. PickProcessorMode first tidies up after a
 * type edit: it deletes the temporary filled region, reloads the region type list and re-enables
 * the form. It then hands control to a PickProcessor loop. EditFillRegionTypeMode creates that
 * temporary region, selects it, posts Revit's Type Properties command and requests the picking
 * state again, so the next PickProcessorMode call does the cleanup. The create and edit modes
 * return each filled region paired with the plant elements it was built from.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using TreeAreaOutline.Common;
using TreeAreaOutline.Entities;
using TreeAreaOutline.Handlers;
using TreeAreaOutline.Handlers.ApplicationHandlers;
using TreeAreaOutline.Handlers.WindowsHandlers;
using TreeAreaOutline.SelectionFilters;
using TreeAreaOutline.Settings;
using TreeAreaOutline.Views.MainForm;

namespace TreeAreaOutline.MainBL;

public static class Modes
{
    public static void PickProcessorMode(UIApplication uiapp, RequestId request)
    {
        // A null id and InvalidElementId both mean no temporary region is pending, so this cleanup
        // runs only after EditFillRegionTypeMode has stored one.
        if (GlobalSettings.TempElementForEditType != null)
            if (GlobalSettings.TempElementForEditType != ElementId.InvalidElementId)
            {
                // Clears the picked pool and reloads the region types so the form reflects the
                // document after the type edit. FirstOrDefault leaves the selection null when the
                // document has no types.
                GlobalSettings.ViewDataModel.PoolOfPickedElements = new List<PickedElement>();
                var list = new ObservableCollection<EnvRevitType>();
                list = Main.GetAllFilledRegionTypesFromDocument(uiapp.ActiveUIDocument.Document);
                GlobalSettings.ViewDataModel.FilledRegionTypes = list;
                GlobalSettings.ViewDataModel.SelectedFilledRegionType = GlobalSettings.ViewDataModel.FilledRegionTypes.FirstOrDefault();

                GlobalSettings.MainForm.IsEnabled = true;
                DeleteTempElement(uiapp, GlobalSettings.TempElementForEditType);
                // Reset only after deletion, so a later call never tries to delete the same id
                // again.
                GlobalSettings.TempElementForEditType = ElementId.InvalidElementId;
            }

        var processor = new PickProcessor();
        processor.Start(uiapp);
    }

    /// <summary>
    /// Deletes one element in its own transaction. The finally disposes it whether Commit ran or
    /// Delete threw.
    /// </summary>
    private static void DeleteTempElement(UIApplication app, ElementId id)
    {
        var doc = app.ActiveUIDocument.Document;
        var tran = new Transaction(doc);
        try
        {
            tran.Start("EnvTreeOutline3_DeleteTempElement");
            doc.Delete(id);
            tran.Commit();
        }
        finally
        {
            tran.Dispose();
        }
    }

    /// <summary>
    /// Builds new filled regions by calling Main.CreateShadows with no existing region. The empty
    /// list created first is simply replaced by its result.
    /// </summary>
    public static List<(FilledRegion fRegion, List<(Element thePlantElement, ElementId thePlantId)>)>
        CreateFillRegionsMode(UIApplication uiapp)
    {
        var theFilledRegions =
            new List<(FilledRegion fRegion, List<(Element thePlantElement, ElementId thePlantId)>)>();

        var uidoc = uiapp.ActiveUIDocument;
        var doc = uidoc.Document;

        theFilledRegions = Main.CreateShadows(uiapp, null);

        return theFilledRegions;
    }

    /// <summary>
    /// Gathers every filled region tied to the same plantings as the picked pool and rebuilds each
    /// through CreateShadows, concatenating the pairs. The lookup reports locked regions through
    /// isLocked, and a warning is shown once after the loop.
    /// </summary>
    public static List<(FilledRegion fRegion, List<(Element thePlantElement, ElementId thePlantId)>)>
        EditFillRegionsMode(UIApplication uiapp)
    {
        var theFilledRegions =
            new List<(FilledRegion fRegion, List<(Element thePlantElement, ElementId thePlantId)>)>();

        var uidoc = uiapp.ActiveUIDocument;
        var doc = uidoc.Document;

        var elements = new List<Element>();
        elements = GlobalSettings.ViewDataModel.PoolOfPickedElements.Select(x => x.Element).ToList();

        var isLocked = false;

        var filledRegions = Main.GetAllFilledRegionsWithTheSamePlantings(doc, elements, out isLocked);
        foreach (var filledRegion in filledRegions)
            theFilledRegions.AddRange(Main.CreateShadows(uiapp, filledRegion));

        if (isLocked)
            TaskDialog.Show(LocalizationHelper.Localize("Attention"),
                LocalizationHelper.Localize("Warning! Locked objects are not for editing!"));

        return theFilledRegions;
    }


    public static void EditFillRegionTypeMode(UIApplication uiapp)
    {
        var uidoc = uiapp.ActiveUIDocument;
        var doc = uidoc.Document;
        // Once the temporary region exists, the form stays disabled until PickProcessorMode
        // deletes it and re-enables the form.
        GlobalSettings.MainForm.IsEnabled = false;

        // Uses the type currently chosen in the form. A null result takes the else branch, which
        // re-enables the form at once, since no cleanup will follow.
        var tempRegion = Main.CreateTempRegionForEditType(doc, GlobalSettings.ViewDataModel.SelectedFilledRegionType.Id);

        if (tempRegion != null)
        {
            GlobalSettings.TempElementForEditType = tempRegion.Id;
            Main.SelectTempRegionForPostCommand(uiapp, tempRegion);

            // A posted command runs only after the current API call returns, so the Type
            // Properties dialog opens later on the temporary region just selected.
            var commandId = RevitCommandId.LookupPostableCommandId(PostableCommand.TypeProperties);
            if (commandId != null)
                uiapp.PostCommand(commandId);
        }
        else
        {
            GlobalSettings.MainForm.IsEnabled = true;
        }

        // Requests the picking state that matches the picking mode. The PickProcessorMode call
        // this triggers finds TempElementForEditType set and deletes the temporary region.
        if (GlobalSettings.ViewDataModel.IsPlantingAndAssembliesPickingMode == true)
            GlobalSettings.CurrentState = RequestId.PickElements;
        else
            GlobalSettings.CurrentState = RequestId.PickFillRegions;

        ApplicationFacade.MakeRequestWithoutForm(GlobalSettings.CurrentState);
    }
}
