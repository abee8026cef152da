/*
 * Runs the planting family manager's modes inside Revit, driven by shared state in
 * ApplicationSettings: CurrentState picks which mode runs next, ReloadFormMode marks follow-up
 * work for the next pass, and GlobalType keeps the main loop alive. MainLogicMode opens or reshows
 * the form, then repeatedly holds Revit in a pick prompt inside a started-or-continued transaction
 * until the prompt ends by Esc or by an error other than cancellation. The other modes post Revit
 * commands or start prompts and set CurrentState so that the next call reopens or keeps the form.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using MaterialBrowser.Commands;
using PlantingFamilyManager.FailureHandling;
using PlantingFamilyManager.Handlers;

namespace PlantingFamilyManager.Main;

public static class Modes
{
    public static void MainLogicMode(UIApplication uiapp, bool fromPlantingArea)
    {
        // WaitMode means the form is already showing, so no window is created. None means a first
        // start, and any other state reshows the existing view model in a new window.
        if (!ApplicationSettings.CurrentState.Equals(RequestId.WaitMode))
        {
            if (ApplicationSettings.CurrentState.Equals(RequestId.None))
                OpeningFormMode(uiapp, fromPlantingArea);
            else
                ReloadFormMode(uiapp);
        }

        while (ApplicationSettings.GlobalType.Equals(GlobalType.Run))
        {
            // After a type-properties edit, the preview is rebuilt once, and the flag is cleared
            // so later loop passes skip it.
            if (ApplicationSettings.ReloadFormMode == Handlers.ReloadFormMode.AfterEditType) SetPreviewAfterEditType(uiapp);
            ApplicationSettings.ReloadFormMode = Handlers.ReloadFormMode.None;

            try
            {
                ApplicationSettings.TransactionManager.StartOrContinue(uiapp.ActiveUIDocument.Document);
                // ObjectType.Nothing lets no element be picked, so this call keeps Revit in a
                // selection prompt until it throws, and the loop is controlled entirely by the
                // exception branch below.
                uiapp.ActiveUIDocument.Selection.PickObject(ObjectType.Nothing);
            }
            catch (Exception err)
            {
                // When a schedule was opened from the form, the stored view is made active again
                // and the schedule tab with the remembered name is closed. This is done only if
                // more than one view is open, presumably because the last open view cannot be
                // closed; in all cases the stored view is then cleared.
                if (ApplicationSettings.ViewBeforeSchedule != null)
                {
                    if (uiapp.ActiveUIDocument.ActiveGraphicalView is ViewSchedule)
                    {
                        if (uiapp.ActiveUIDocument.GetOpenUIViews().Count > 1)
                        {
                            var viewSchedule = uiapp.ActiveUIDocument.GetOpenUIViews().FirstOrDefault(z =>
                                uiapp.ActiveUIDocument.Document.GetElement(z.ViewId)?.Name ==
                                ApplicationSettings.ViewScheduleNameBeforeOpeningView);
                            uiapp.ActiveUIDocument.ActiveView = ApplicationSettings.ViewBeforeSchedule;
                            uiapp.ActiveUIDocument.RefreshActiveView();
                            viewSchedule?.Close();
                        }
                    }

                    ApplicationSettings.ViewBeforeSchedule = null;
                }

                // A user Esc ends the loop, and it also ends the whole session when no view model
                // exists. A cancellation without the UserEsc flag loops back into a new prompt,
                // while any other exception ends the loop.
                if (ApplicationSettings.UserEsc)
                {
                    ApplicationSettings.UserEsc = false;
                    if (ApplicationSettings.MainViewModel == null) ApplicationSettings.GlobalType = GlobalType.Exit;
                    break;
                }
                if (!(err is Autodesk.Revit.Exceptions.OperationCanceledException)) break;
            }
        }

        // Rollback runs after every exit from the loop, so changes made in the held transaction
        // are not kept by this path.
        ApplicationSettings.TransactionManager.Rollback();
    }

    public static void OpeningFormMode(UIApplication uiapp, bool fromPlantingArea)
    {
        ElementId selectElementId = null;
        // The first id of the current selection, if any, is passed to the view model; the form
        // opens with no element when nothing is selected.
        var selectIds = uiapp.ActiveUIDocument.Selection.GetElementIds();
        if (selectIds != null)
            if (selectIds.Count > 0)
                selectElementId = selectIds.First();
        var plantingFamilyView = new Views.PlantingFamilyManagerView.PlantingFamilyView();
        WindowLayout.SetDpiOnWindow(plantingFamilyView);
        WindowLayout.SetRevitParentWindow(plantingFamilyView, uiapp);
        var firstTabType = typeof(Views.PlantingFamilyManagerView.ViewModels.PlantingFamilyViewModel);
        // Starting from a planting area opens the groups tab first instead of the family tab.
        if (fromPlantingArea) firstTabType = typeof(Views.PlantingFamilyManagerView.ViewModels.PlantingGroupsViewModel);
        var mainViewModel = new Views.PlantingFamilyManagerView.ViewModels.MainViewModel(firstTabType,
            uiapp.ActiveUIDocument.Document, selectElementId);
        plantingFamilyView.Show(mainViewModel);
        ApplicationSettings.MainViewModel = mainViewModel;
        ApplicationSettings.CurrentState = RequestId.WaitMode;
    }

    public static void ReloadFormMode(UIApplication uiapp)
    {
        var plantingFamilyView = new Views.PlantingFamilyManagerView.PlantingFamilyView();
        WindowLayout.SetDpiOnWindow(plantingFamilyView);
        WindowLayout.SetRevitParentWindow(plantingFamilyView, uiapp);
        Views.PlantingFamilyManagerView.ViewModels.MainViewModel mainViewModel = null;
        // A new window is built on each reload, but an existing view model is reused so its state
        // carries over. InitializeTabs runs after Show on that model.
        if (ApplicationSettings.MainViewModel == null)
        {
            mainViewModel = new Views.PlantingFamilyManagerView.ViewModels.MainViewModel(
                typeof(Views.PlantingFamilyManagerView.ViewModels.PlantingFamilyViewModel),
                uiapp.ActiveUIDocument.Document, null);
            ApplicationSettings.MainViewModel = mainViewModel;
        }
        else
        {
            mainViewModel = ApplicationSettings.MainViewModel;
        }

        plantingFamilyView.Show(mainViewModel);
        mainViewModel.InitializeTabs();
        // A pending UnitsPostableMode state is kept instead of being overwritten with WaitMode.
        if (!ApplicationSettings.CurrentState.Equals(RequestId.UnitsPostableMode))
            ApplicationSettings.CurrentState = RequestId.WaitMode;
    }

    private static void SetPreviewAfterEditType(UIApplication uIApplication)
    {
        // Warnings raised while the preview is rebuilt are removed by this handler. The finally
        // block detaches it even if initialization throws, so it does not affect later Revit
        // operations.
        uIApplication.Application.FailuresProcessing += DeleteWarnings.DeleteAllWarnings;
        try
        {
            ApplicationSettings.MainViewModel.InitializePreviewService();
        }
        finally
        {
            uIApplication.Application.FailuresProcessing -= DeleteWarnings.DeleteAllWarnings;
        }
    }

    public static void UnitsPostableMode(UIApplication uiapp)
    {
        // The state changes to ReloadFormMode only when the Project Units command is found and
        // posted; otherwise the state is left as it was.
        var currentCommand = RevitCommandId.LookupPostableCommandId(PostableCommand.ProjectUnits);
        if (currentCommand != null)
        {
            uiapp.PostCommand(currentCommand);
            ApplicationSettings.CurrentState = RequestId.ReloadFormMode;
        }
    }

    public static void PlaceInstanceMode(UIApplication uiapp)
    {
        try
        {
            // Any exception from the placement prompt is swallowed, including a cancel, so the
            // form is reloaded with the AfterPlaceInstance flag whether or not an instance was
            // placed.
            uiapp.ActiveUIDocument
                .PromptForFamilyInstancePlacement((FamilySymbol)uiapp.ActiveUIDocument.Document.GetElement(
                    ApplicationSettings.MainViewModel?.GetSelectedFamilySymbolId()));
        }
        catch (Exception)
        {
        }

        ApplicationSettings.CurrentState = RequestId.ReloadFormMode;
        ApplicationSettings.ReloadFormMode = Handlers.ReloadFormMode.AfterPlaceInstance;
    }

    public static void MaterialBrowserMode(UIApplication uiapp)
    {
        // The flag is set before the browser opens so that later code can tell it is returning
        // from the material browser.
        ApplicationSettings.MaterialBrowserMode = MaterialBrowserStart.AfterBrowser;
        MaterialBrowserManager.OpenMaterialBrowser(uiapp, ApplicationFacade.GetExternalEvent());
    }

    internal static void MixFloorMode(UIApplication uiapp)
    {
        var uidoc = uiapp.ActiveUIDocument;
        _ = uidoc.Document;
        // The selected mix floor type id is stored for the parameter dialog before Type Properties
        // is posted. AfterEditType makes the next main loop pass rebuild the preview.
        var mixFloorId = ApplicationSettings.MainViewModel?.GetSelectedMixFloorTypeId();
        PlantMixParameterSettings_2025.PlantParametersState.SetVariable(uiapp, mixFloorId);
        var currentCommand = RevitCommandId.LookupPostableCommandId(PostableCommand.TypeProperties);
        if (currentCommand != null) uiapp.PostCommand(currentCommand);
        ApplicationSettings.CurrentState = RequestId.WaitMode;
        ApplicationSettings.ReloadFormMode = Handlers.ReloadFormMode.AfterEditType;
    }
}
