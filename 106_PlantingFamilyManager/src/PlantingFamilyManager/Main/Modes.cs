/*
 * Drives the add-in's modeless window and the Revit actions it asks for, sharing state through
 * ApplicationSettings: CurrentState picks what MainLogicMode does, ReloadFormMode records what the
 * last action was, and MainViewModel holds the live view model. MainLogicMode opens or reloads the
 * window, then loops while GlobalType is Run, keeping a transaction started and Revit in a pick
 * prompt until the prompt throws a way out, and rolls the transaction back when the loop ends. The
 * action modes post Revit commands or run a placement prompt and set CurrentState and
 * ReloadFormMode for the next MainLogicMode pass; for example, EditTypeMode sets AfterEditType,
 * which makes the loop reinitialize the preview with warnings suppressed.
 */
using System;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using PlantingFamilyManager.Handlers;
using PlantingFamilyManager.Views.PlantingFamilyManagerView;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels;
using PlantingFamilyManager.FailureHandling;


namespace PlantingFamilyManager.Main
{
    public static class Modes
    {
        public static void MainLogicMode(UIApplication uiapp, bool fromPlantingArea)
        {
            // In WaitMode the existing window is kept and no form is created; None opens a new
            // one, and any other state rebuilds it.
            if (!ApplicationSettings.CurrentState.Equals(RequestId.WaitMode))
            {
                if (ApplicationSettings.CurrentState.Equals(RequestId.None))
                {
                    OpeningFormMode(uiapp, fromPlantingArea);
                }
                else
                {
                    ReloadFormMode(uiapp);
                }
            }
            while (ApplicationSettings.GlobalType.Equals(GlobalType.Run))
            {
                if (ApplicationSettings.ReloadFormMode == PlantingFamilyManager.Handlers.ReloadFormMode.AfterEditType)
                {
                    SetTitleTypeCatalog(uiapp);
                }
                // Resetting to None right after the check makes the preview reinitialization run
                // once per edit-type request.
                ApplicationSettings.ReloadFormMode = PlantingFamilyManager.Handlers.ReloadFormMode.None;

                try
                {
                    ApplicationSettings.TransactionManager.StartOrContinue(uiapp.ActiveUIDocument.Document);
                    // The prompt keeps Revit waiting inside this loop; control leaves it through
                    // the catch below or when GlobalType stops being Run.
                    uiapp.ActiveUIDocument.Selection.PickObject(ObjectType.Nothing);
                }
                catch (Exception err)
                {
                    // When a schedule was opened from a saved view, that view is made active again
                    // and the schedule's window is closed, but only while more than one view is
                    // open.
                    if (ApplicationSettings.ViewBeforeSchedule != null)
                    {
                        if (uiapp.ActiveUIDocument.ActiveGraphicalView is ViewSchedule)
                        {
                            if (uiapp.ActiveUIDocument.GetOpenUIViews().Count > 1)
                            {
                                // Находим окно, в котором открыта текущая активная спецификация
                                Autodesk.Revit.UI.UIView uiView = uiapp.ActiveUIDocument.GetOpenUIViews().FirstOrDefault(a => a.ViewId == uiapp.ActiveUIDocument.ActiveGraphicalView.Id);
                                // Делаем сохраненный вид активным                                                              
                                uiapp.ActiveUIDocument.ActiveView = ApplicationSettings.ViewBeforeSchedule;
                                // Обновить активный вид
                                uiapp.ActiveUIDocument.RefreshActiveView();
                                // Закрыть окно, которое содержало открытую спецификацию
                                uiView.Close();
                            }
                        }
                        // Cleared whether or not the restore happened, so it is handled once.
                        ApplicationSettings.ViewBeforeSchedule = null;
                    }
                    // An escape flagged by the user ends the loop, and with no view model left the
                    // whole add-in is set to exit.
                    if (ApplicationSettings.UserEsc)
                    {
                        ApplicationSettings.UserEsc = false;
                        if (ApplicationSettings.MainViewModel == null)
                        {
                            ApplicationSettings.GlobalType = GlobalType.Exit;
                        }

                        break;
                    }
                    // Other exceptions end the loop; an OperationCanceledException without UserEsc
                    // loops back into the prompt.
                    if (!(err is Autodesk.Revit.Exceptions.OperationCanceledException))
                    {
                        break;
                    }
                }
            }
            // Runs after every exit from the loop, whichever way it ended.
            ApplicationSettings.TransactionManager.Rollback();
        }

        public static void OpeningFormMode(UIApplication uiapp, bool fromPlantingArea)
        {
            ElementId selectedElementId = null;
            // First() takes whichever id the selection yields first; an empty selection leaves the
            // id null for MainViewModel.
            var selectedFamilyInstance = uiapp.ActiveUIDocument.Selection.GetElementIds();

            if (selectedFamilyInstance != null)
            {
                if (selectedFamilyInstance.Count > 0)
                {
                    //моделька одна из выбранных 
                    selectedElementId = selectedFamilyInstance.First();
                }
            }

            PlantingFamilyView plantingFamilyView = new PlantingFamilyView();
            WindowPlacement.SetOwner(plantingFamilyView);
            WindowPlacement.PositionWindow(plantingFamilyView, uiapp);

            var vmType = typeof(PlantingFamilyViewModel);

            // Opening from a planting area starts the window on PlantingGroupsViewModel instead of
            // PlantingFamilyViewModel.
            if (fromPlantingArea)
            {
                vmType = typeof(PlantingGroupsViewModel);
            }

            MainViewModel mainViewModel = new MainViewModel(vmType, uiapp.ActiveUIDocument.Document, selectedElementId);

            plantingFamilyView.Show(mainViewModel);

            ApplicationSettings.MainViewModel = mainViewModel;
            // WaitMode makes the next MainLogicMode call skip creating a window.
            ApplicationSettings.CurrentState = RequestId.WaitMode;
        }

        public static void ReloadFormMode(UIApplication uiapp)
        {
            PlantingFamilyView plantingFamilyView = new PlantingFamilyView();
            WindowPlacement.SetOwner(plantingFamilyView);
            WindowPlacement.PositionWindow(plantingFamilyView, uiapp);

            // An existing view model is reused so its state carries over into the new window; a
            // new one is created only when none is stored.
            MainViewModel mainViewModel = null;
            if (ApplicationSettings.MainViewModel == null)
            {
                mainViewModel = new MainViewModel(typeof(PlantingFamilyViewModel), uiapp.ActiveUIDocument.Document, null);
                ApplicationSettings.MainViewModel = mainViewModel;
            }
            else
            {
                mainViewModel = ApplicationSettings.MainViewModel;
            }

            plantingFamilyView.Show(mainViewModel);

            mainViewModel.InitializeTabs();

            // UnitsPostableMode is kept so that request is not overwritten by WaitMode.
            if (!ApplicationSettings.CurrentState.Equals(RequestId.UnitsPostableMode))
            {
                ApplicationSettings.CurrentState = RequestId.WaitMode;
            }
        }

        /// <summary>
        /// Reinitialize preview service with warnings suppressed
        /// </summary>
        /// <param name="uiapp"></param>
        private static void SetTitleTypeCatalog(UIApplication uiapp)
        {
            // The handler is attached only for the duration of InitializePreviewService, and
            // finally detaches it even if that call throws.
            uiapp.Application.FailuresProcessing += DeleteWarnings.DeleteAllWarnings;
            try
            {
                ApplicationSettings.MainViewModel.InitializePreviewService();
            }
            finally
            {
                uiapp.Application.FailuresProcessing -= DeleteWarnings.DeleteAllWarnings;
            }
        }

        /// <summary>
        /// Call command "UnitsPostable"
        /// </summary>
        /// <param name="uiapp"></param>
        public static void UnitsPostableMode(UIApplication uiapp)
        {
            RevitCommandId commandUnitsSetting = RevitCommandId.LookupPostableCommandId(PostableCommand.ProjectUnits);
            if (commandUnitsSetting != null)
            {
                // A posted command runs only after the current Revit API call returns, so the
                // state change is what brings the form back; if the lookup gives null, the state
                // is left unchanged.
                uiapp.PostCommand(commandUnitsSetting);
                ApplicationSettings.CurrentState = RequestId.ReloadFormMode;
            }
        }

        /// <summary>
        /// Call command of placing instance
        /// </summary>
        /// <param name="uiapp"></param>
        public static void PlaceInstanceMode(UIApplication uiapp)
        {
            try
            {
                // A null symbol id from a missing view model leads to an exception here, which is
                // ignored like a cancelled placement.
                uiapp.ActiveUIDocument.PromptForFamilyInstancePlacement((FamilySymbol)uiapp.ActiveUIDocument.Document.GetElement(ApplicationSettings.MainViewModel?.GetSelectedFamilySymbolId()));
            }
            catch (Exception err)
            {
                // ignored
            }

            // The state is set whether placement succeeded, was cancelled or failed.
            ApplicationSettings.CurrentState = RequestId.ReloadFormMode;
            ApplicationSettings.ReloadFormMode = PlantingFamilyManager.Handlers.ReloadFormMode.AfterPlaceInstance;
        }

        public static void MaterialBrowserMode(UIApplication uiapp)
        {
            // The flag is set before OpenMaterialBrowser is called.
            PlantingFamilyManager.Handlers.ApplicationSettings.MaterialBrowserMode = MaterialBrowserStart.AfterBrowser;
            MaterialBrowser.Commands.MaterialBrowserManager.OpenMaterialBrowser(uiapp, ApplicationFacade.GetExternalEvent());
        }

        /// <summary>
        /// Select the mix floor type and call command of editing type
        /// </summary>
        /// <param name="uiapp"></param>
        internal static void EditTypeMode(UIApplication uiapp)
        {
            UIDocument uidoc = uiapp.ActiveUIDocument;
            _ = uidoc.Document;
            // The mix floor type is selected first so the posted Type Properties command acts on
            // it.
            SelectionHelper.SelectElement(uiapp, ApplicationSettings.MainViewModel?.GetSelectedMixFloorTypeId());
            RevitCommandId commandEditType = RevitCommandId.LookupPostableCommandId(PostableCommand.TypeProperties);
            if (commandEditType != null)
            {
                uiapp.PostCommand(commandEditType);
            }

            ApplicationSettings.CurrentState = RequestId.WaitMode;
            // WaitMode keeps the current window, and AfterEditType makes the next loop iteration
            // reinitialize the preview service.
            ApplicationSettings.ReloadFormMode = PlantingFamilyManager.Handlers.ReloadFormMode.AfterEditType;
        }
    }
}
