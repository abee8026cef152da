/*
 * Revit external-event handler that runs the add-in's modes in Revit's API context. Execute takes
 * the pending request and replaces it with ReloadFormMode once the material browser has finished.
 * It dispatches to the matching Modes method, then passes ApplicationSettings.CurrentState to
 * MakeRequestWithoutForm. On an exception it removes preview elements and temp views, detaches the
 * line warning handler, shows the error and resets the settings. When the global type is Exit, it
 * rolls back, closes the handlers, resets, and returns to the view saved before the schedule was
 * opened.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using PlantingFamilyManager.FailureHandling;
using PlantingFamilyManager.Main;
using System;
using System.Linq;
using System.Windows.Forms;
using PlantingFamilyManager.MultiLanguage;

namespace PlantingFamilyManager.Handlers
{
    public class RequestHandler : IExternalEventHandler {

        private Request m_request = new Request();
        /// <summary>
        /// Set from outside through SetRestoreView; unlike ApplicationSettings.ViewBeforeSchedule,
        /// it is not cleared by ResetAllSettings.
        /// </summary>
        private Autodesk.Revit.DB.View _activeViewBeforeSchedule = null;
        public Request Request {
          get { return m_request; }
        }

        internal Autodesk.Revit.DB.View GetRestoreView() {
          return _activeViewBeforeSchedule;
        }

        internal void SetRestoreView(Autodesk.Revit.DB.View view) {
          _activeViewBeforeSchedule = view;
        }

        public string GetName() {
          return UiStringType.EventHandlerName;
        }

        public void Execute(UIApplication uiapp)
        {
            try
            {
                RequestId request = RequestId.None;
                request = Request.Take();
                bool fromPlantingAreaMode = ApplicationSettings.FromPlantingAreaMode;
                // After the material browser, the taken request is replaced by ReloadFormMode and
                // the flag is cleared, so the MainLogicMode branch runs whatever had been queued.
                if (ApplicationSettings.MaterialBrowserMode == MaterialBrowserStart.AfterBrowser)
                {
                    ApplicationSettings.CurrentState = RequestId.ReloadFormMode;
                    request = ApplicationSettings.CurrentState;
                    ApplicationSettings.MaterialBrowserMode = MaterialBrowserStart.None;
                }
                // Request ids not listed here do nothing in this call, but the current state is
                // still passed on below.
                switch (request)
                {
                    case RequestId.None:
                    case RequestId.WaitMode:
                    case RequestId.ReloadFormMode:
                        Modes.MainLogicMode(uiapp, fromPlantingAreaMode);
                        break;

                    case RequestId.UnitsPostableMode:
                        Modes.UnitsPostableMode(uiapp);
                        break;

                    case RequestId.PlaceInstanceMode:
                        Modes.PlaceInstanceMode(uiapp);
                        break;
                    case RequestId.MaterialBrowserMode:
                        Modes.MaterialBrowserMode(uiapp);
                        break;
                    case RequestId.EditTypeGroups:
                        Modes.MixFloorMode(uiapp);
                        break;
                }

                // Skipped on exit and while the material browser is still pending, so no further
                // request is made in those cases.
                if (ApplicationSettings.GlobalType != GlobalType.Exit && ApplicationSettings.MaterialBrowserMode != MaterialBrowserStart.AfterBrowser)
                {
                    ApplicationFacade.MakeRequestWithoutForm(ApplicationSettings.CurrentState);
                }
            }
            catch (Exception ex)
            {
                if (uiapp.Application.IsValidObject)
                {
                    try
                    {
                        // Cleanup runs in its own try, so a failure here does not stop the message
                        // and reset below.
                        ApplicationSettings.TransactionManager.StartOrContinue(uiapp.ActiveUIDocument.Document);
                        ViewManagementBL.DeletePreviewElements(uiapp.ActiveUIDocument.Document, ApplicationSettings.LastPreviewElements);
                        ViewManagementBL.DeleteTempViews(uiapp.ActiveUIDocument.Document, ApplicationSettings.TempViews);
                        ApplicationSettings.TransactionManager.Commit();
                    }
                    catch (Exception)
                    {
                    }
                    try { uiapp.Application.FailuresProcessing -= DeleteWarnings.DeleteLineAxisWarning; } catch (Exception) { }
                }
                MessageBox.Show($"{Localizer.GetName(UiStringType.SomeErrors)}{Environment.NewLine}{Environment.NewLine}{Localizer.GetName(UiStringType.PluginStopped)}:" + $"{ex}",Localizer.GetName(UiStringType.AppName),MessageBoxButtons.OK,MessageBoxIcon.Error);
                // ResetAllSettings sets GlobalType back to Run, so the Exit branch in finally is
                // skipped after an error handled here.
                ApplicationSettings.ResetAllSettings(uiapp.ActiveUIDocument.Document);
            }
            finally
            {
                if (ApplicationSettings.GlobalType == GlobalType.Exit)
                {
                    // Pending work is rolled back before ResetAllSettings swaps in a new
                    // TransactionManager.
                    ApplicationSettings.TransactionManager.Rollback();
                    try
                    {
                        uiapp.Application.FailuresProcessing -= DeleteWarnings.DeleteLineAxisWarning;
                    }
                    catch (Exception)
                    {
                    }
                    ApplicationFacade.CloseHandlers();
                    ApplicationSettings.ResetAllSettings(uiapp.ActiveUIDocument.Document);
                    var allowediewcondition = _activeViewBeforeSchedule != null;
                    try {
                        if (allowediewcondition)
                        {
                            // The schedule view is found by comparing open view names with a name
                            // derived from the document path; if none matches, Close on null
                            // throws after the active view is already restored, and the catch
                            // absorbs it.
                            var scheduleView = uiapp.ActiveUIDocument.GetOpenUIViews().FirstOrDefault(v => uiapp.ActiveUIDocument.Document.GetElement(v.ViewId).Name == uiapp.ActiveUIDocument.Document.PathName.GetPlantingScheduleNameFromPath());
                            
                            uiapp.ActiveUIDocument.ActiveView = _activeViewBeforeSchedule;
                            uiapp.ActiveUIDocument.RefreshActiveView();
                            scheduleView.Close();

                        }
                    }
                    catch (Exception) { }
                }
            }
        }
    }
}
