/*
 * Drives the add-in's dialog loop as an external event. Execute takes the pending request, runs
 * the matching mode and then raises the next request with CurrentState, unless GlobalType is Exit
 * or a material-browser return is pending. On an exception, it removes preview elements and temp
 * views inside the shared transaction group, unsubscribes the line warning handler, shows the
 * error and resets the settings. When a mode has set Exit, the finally block rolls back the group
 * and unsubscribes the handler. It then closes the handlers, resets the settings, and switches to
 * and closes the temporary 2D view.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using PlantingFamilyManager.FailureHandling;

namespace PlantingFamilyManager.Handlers
{
    public class RequestHandler : IExternalEventHandler
    {
        #region Fields

        private Request _request = new Request();
        
        /// <summary>
        /// The temporary 2D view that is activated and then closed on exit; the RestoreView
        /// overload with a parameter sets it.
        /// </summary>
        private Autodesk.Revit.DB.View _temp2dView = null;
        #endregion
        
        #region Properties
        
        public Request Request
        {
            get { return _request; }
        }

        internal Autodesk.Revit.DB.View RestoreView()
        {
            return _temp2dView;
        }

        internal void RestoreView(Autodesk.Revit.DB.View view)
        {
            _temp2dView = view;
        }
        #endregion
        
        #region Methods

        public string GetName()
        {
            return "RequestHandler";
        }

        public void Execute(UIApplication uiapp)
        {
            try
            {
                // Get Request
                RequestId request = RequestId.None;
                request = this.Request.Take();

                bool fromPlantingAreaMode = ApplicationSettings.FromPlantingAreaMode;
                // After a return from the material browser, the taken request is replaced with
                // ReloadFormMode and the browser flag is cleared. This run then reloads the form,
                // and the continue check below is not blocked.
                bool materialBrowserSecondRun = ApplicationSettings.MaterialBrowserMode == MaterialBrowserStart.AfterBrowser;
                if (materialBrowserSecondRun)
                {
                    ApplicationSettings.CurrentState = RequestId.ReloadFormMode;
                    request = ApplicationSettings.CurrentState;
                    ApplicationSettings.MaterialBrowserMode = MaterialBrowserStart.None;
                }

                switch (request) // HERE THE MODE IS CHANGED
                {
                    // None, WaitMode and ReloadFormMode all run the main logic. An unlisted
                    // request does nothing but still reaches the continue check.
                    case RequestId.None:
                    case RequestId.WaitMode:
                    case RequestId.ReloadFormMode:
                        Main.Modes.MainLogicMode(uiapp, fromPlantingAreaMode);
                        break;
                    case RequestId.UnitsPostableMode:
                        Main.Modes.UnitsPostableMode(uiapp);
                        break;
                    case RequestId.PlaceInstanceMode:
                        Main.Modes.PlaceInstanceMode(uiapp);
                        break;
                    case RequestId.MaterialBrowserMode:
                        Main.Modes.MaterialBrowserMode(uiapp);
                        break;
                    case RequestId.EditTypeGroups:
                        Main.Modes.EditTypeMode(uiapp);
                        break;
                    default:
                        break;
                }
                
                // Continue the dialog if not closed. Do not call the function again if we returned from browser
                bool continueFlag = ApplicationSettings.GlobalType != GlobalType.Exit &&
                                    ApplicationSettings.MaterialBrowserMode != MaterialBrowserStart.AfterBrowser;
                // Raises the loop again with CurrentState, which the mode just run may have set.
                // Setting GlobalType to Exit, or MaterialBrowserMode to AfterBrowser, ends the
                // chain.
                if (continueFlag)
                {
                    ApplicationFacade.MakeRequestWithoutForm(ApplicationSettings.CurrentState);    
                }
                
            }
            catch (Exception e)
            {
                // Rollback on error
                bool isValid = uiapp.Application.IsValidObject;
                // The document is only touched while the application object is still valid.
                if (isValid)
                {
                    try
                    {
                        // StartOrContinue reuses an open group or starts one, and Commit
                        // assimilates it. The preview elements and temp views are therefore
                        // removed inside that same group.
                        ApplicationSettings.TransactionManager.StartOrContinue(uiapp.ActiveUIDocument.Document);
                        Main.ViewManagementBL.DeletePreviewElements(uiapp.ActiveUIDocument.Document, ApplicationSettings.LastPreviewElements);
                        Main.ViewManagementBL.DeleteTempViews(uiapp.ActiveUIDocument.Document, ApplicationSettings.TempViews);
                        ApplicationSettings.TransactionManager.Commit();
                    }
                    catch (Exception exception)
                    {
                        // ignored
                    }
                    try
                    {
                        // Removing a handler that was never added does nothing in C#; the try only
                        // guards the call on the Revit application.
                        uiapp.Application.FailuresProcessing -= FailureHandling.DeleteWarnings.DeleteLineAxisWarning;
                    }
                    catch (Exception exception)
                    {
                        // ignored
                    }
                }
                MessageBox.Show(LocalizationHelper.Localize("S-TrueFail") + System.Environment.NewLine + System.Environment.NewLine + 
                                LocalizationHelper.Localize("S-RDebug") + ":" + System.Environment.NewLine + e.ToString()
                    , LocalizationHelper.Localize("S-Fail"), MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                // The reset sets GlobalType back to Run, so after an error the exit branch in the
                // finally block does not run.
                ApplicationSettings.ResetAllSettings(uiapp.ActiveUIDocument.Document);
            }
            
            finally
            {
                // The finally block follows both the normal and the error path, but only acts when
                // a mode has set GlobalType to Exit.
                bool exit = ApplicationSettings.GlobalType == GlobalType.Exit;
                if (exit)
                {
                    // Rollback must come before ResetAllSettings, because the reset swaps in a new
                    // TransactionManager and the old group would no longer be reachable.
                    ApplicationSettings.TransactionManager.Rollback();
                    
                    // if there are no transactions, this must be an error without transactions, no rollback is required.
                    // If an error occurs somewhere other than the transaction, the rollback will also fail here.
                    // However, the window won't close and the user can ESC.
                    try
                    {
                        uiapp.Application.FailuresProcessing -= DeleteWarnings.DeleteLineAxisWarning;
                    }
                    catch (Exception exception)
                    {
                        // ignored
                    }
                    ApplicationFacade.CloseHandlers();
                    ApplicationSettings.ResetAllSettings(uiapp.ActiveUIDocument.Document);
                    try
                    {
                        // Return to previous view and close 2D view
                        if (_temp2dView != null)
                        {
                            var view2DUIView = uiapp.ActiveUIDocument.GetOpenUIViews()
                                .FirstOrDefault(e => e.ViewId == _temp2dView.Id);
                            // The temp view is made active and refreshed before its UI view is
                            // closed. If no open UI view matches its id, view2DUIView is null,
                            // Close throws, and the catch below swallows the exception.
                            uiapp.ActiveUIDocument.ActiveView = _temp2dView;
                            uiapp.ActiveUIDocument.RefreshActiveView();
                            view2DUIView.Close();
                        }
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }
        }
        
        #endregion
    }
}
