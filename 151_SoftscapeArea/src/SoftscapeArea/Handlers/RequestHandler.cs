/*
 * Runs the plugin's requests inside Revit's API context each time its external event fires. The
 * first run prepares the document and active view and builds a RequestController and a
 * SoftscapeWindowController. It then wires the window's view model handlers to the controller's
 * block, unblock and place-on-host events and loads saved state. Each run after that handles
 * either a pending undo or redo recorded in AppConfig, or one command taken from the RequestSource
 * queue. The finally block then submits the current phase again through RevitEventBridge, or, once
 * the profile is Closing, undoes operations, unwires the handlers, closes the window and
 * reinitializes AppConfig.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SoftscapeArea.View.ViewModels;
using System;

namespace SoftscapeArea.Handlers
{
    public class RequestHandler : Autodesk.Revit.UI.IExternalEventHandler
    {
        #region Private fields.
        /// <summary>
        /// Stays null until the first Execute builds it; every later Execute reuses the same
        /// instance.
        /// </summary>
        private SoftscapeWindowController? _windowController;
        private RequestController? _requestController;
        /// <summary>
        /// Set to true only after all setup steps succeed. If any setup step throws, it stays false
        /// and the next Execute repeats the whole setup; the catch block below does not cover
        /// setup.
        /// </summary>
        private bool _eventManagerInited = false;
        // Revit request wrapper.
        private RequestSource requestWrapper = new RequestSource();
        #endregion Private fields.

        #region Constructor
        public RequestHandler() : base()
        {
        }
        #endregion Constructor
        #region Methods
        /// <summary>
        /// Returns the same RequestSource instance on every call, so commands that callers add here
        /// are the ones Execute later takes, one per run.
        /// </summary>
        internal RequestSource GetRequestQueue()
        {
            return this.requestWrapper;
        }
        /// <summary>
        /// Revit reads this name to identify the external event handler.
        /// </summary>
        public string GetName()
        {
            return "SoftscapeArea";
        }
        /// <summary>
        /// Main Method. Request Handling.
        /// </summary>
        public void Execute(UIApplication uiapp)
        {
            // Inits controllers as a first step of Execute method.
            if (!_eventManagerInited)
            {
                // The active document and view are read only on the first run; controllers built
                // here keep the UIApplication for later runs.
                UIDocument uidoc = uiapp.ActiveUIDocument;
                Document doc = uidoc.Document;
                Autodesk.Revit.DB.View view = uidoc.ActiveGraphicalView;

                SketchHelpers.CreateMarker(doc);

                // The document is prepared before the view, and both happen before any controller
                // exists.
                ViewSetup.PrepareDocument(doc, view);
                ViewSetup.PrepareView(doc, view);

                _requestController = new RequestController(uiapp);
                _windowController = new SoftscapeWindowController(uiapp);
                // Binding comes before GetViewModel so the window controller has its view model
                // ready to return.
                _requestController.BindViewModel(_windowController);

                SoftscapeViewModel? wpfContext = _windowController.GetViewModel();
                // With no view model, none of the ten form handlers are attached, but stored state
                // still loads below.
                if (wpfContext != null)
                {
                    _requestController.SubscribeOnBlockDrawingModeToFormEvent(wpfContext.BlockForDrawingMode);
                    _requestController.SubscribeOnUnblockDrawingModeToFormEvent(wpfContext.UnblockDrawingMode);

                    _requestController.SubscribeOnStartSketchModeToFormEvent(wpfContext.BlockForSketchMode);
                    _requestController.SubscribeOnUnblockSketchModeToFormEvent(wpfContext.UnblockSketchMode);

                    _requestController.SubscribeOnBlockForEditVerticesModeToFormEvent(wpfContext.BlockForEditVerticesMode);
                    _requestController.SubscribeOnUnblockForEditVerticesModeToFormEvent(wpfContext.UnblockForEditVerticesMode);

                    _requestController.SubscribeOnRequestEnableFormFromChildToFormEvent(wpfContext.OnRequestEnableFormFromChild);
                    _requestController.SubscribeOnRequestDisableFormFromChildToFormEvent(wpfContext.OnRequestDisableFormFromChild);

                    _requestController.SubscribeOnPlaceOnHostStartedToFormEvent(wpfContext.OnPlaceOnHostStarted);
                    _requestController.SubscribeOnPlaceOnHostFinishedToFormEvent(wpfContext.OnPlaceOnHostFinished);
                }

                // Saved state is loaded after the form handlers are attached.
                _requestController.LoadFromExtensibleStorage();

                _eventManagerInited = true;
            }

            // Requests handling.
            ExecutionStatus pendingAction = AppConfig.GetPendingAction();
            int pollCount = AppConfig.GetPollCount();
            // The pending action and poll count are cleared before handling, so an exception
            // during undo or redo does not leave them set for the next run.
            AppConfig.SetPendingAction(ExecutionStatus.None);
            AppConfig.SetPollCount(0);
            CommandId currentPhase = AppConfig.GetCurrentPhase();

            try
            {
                // A pending undo or redo takes priority: no queued command is taken from the queue
                // in a run that handles one.
                if (pendingAction != ExecutionStatus.None)
                {
                    if (pendingAction == ExecutionStatus.Undo)
                    {
                        // The poll count and the phase read before the reset are passed on, so the
                        // controller gets the values as they were when this run began.
                        _requestController!.HandleUndoTo(pollCount, currentPhase);
                    }
                    else
                    {
                        _requestController!.HandleRedoTo(pollCount, currentPhase);
                    }
                }
                else
                {
                    // Exactly one command is taken per run; the finally block decides whether the
                    // event is submitted again.
                    CommandId request = GetRequestQueue().Take();
                    // A command that matches no case is consumed and does nothing.
                    switch (request)
                    {
                        case CommandId.PickElement:
                            _requestController!.PickElementInteractively();
                            break;
                        case CommandId.ApplyEdit:
                            _requestController!.ApplyEditLoop();
                            break;
                        case CommandId.DrawRegion:
                            _requestController!.DrawRegionLoop();
                            break;
                        case CommandId.PickBoundary:
                            _requestController!.PickBoundaryLoop();
                            break;
                        case CommandId.Rebuild:
                            _requestController!.RebuildScene();
                            break;
                        case CommandId.StartPlanting:
                            _requestController!.StartPlantingProcess();
                            break;
                        case CommandId.Finish:
                            _requestController!.FinishAndRefresh();
                            break;
                        case CommandId.DeleteSelected:
                            _requestController!.ConfirmDeleteSelected();
                            break;
                        case CommandId.IntersectionEditor:
                            _requestController!.RunIntersectionEditor();
                            break;
                        case CommandId.DeleteMarkers:
                            _requestController!.PickAndDeleteMarkers();
                            break;
                        case CommandId.NotImplemented:
                            _requestController!.ShowNotImplemented();
                            break;
                        case CommandId.CreateGroupsAndClose:
                            // The profile is switched to Closing and the failure filter is
                            // attached before groups are created, so the finally block takes its
                            // teardown path after this command.
                            AppConfig.SetActiveProfile(ExecutionMode.Closing);
                            uiapp.Application.FailuresProcessing += FailureWarningFilter.ProcessFailures;
                            _requestController!.CreateGroupsFromSelection();
                            break;
                        case CommandId.Close:
                            // Only the profile changes here; the finally block handles teardown,
                            // and it does so only while the current phase is not Idle.
                            AppConfig.SetActiveProfile(ExecutionMode.Closing);
                            break;
                    }
                }
            }
            catch (Exception exc)
            {
                // Handles cancelling operations.
                _requestController!.ClearBusyFlag();
                // Undo runs after the busy flag is cleared.
                _requestController!.UndoLastOperations();

                // The same ten handlers attached during setup are detached again, in matching
                // pairs.
                SoftscapeViewModel? wpfContext = _windowController!.GetViewModel();
                if (wpfContext != null)
                {
                    _requestController.UnsubscribeOnBlockDrawingModeToFormEvent(wpfContext.BlockForDrawingMode);
                    _requestController.UnsubscribeOnUnblockDrawingModeToFormEvent(wpfContext.UnblockDrawingMode);

                    _requestController.UnsubscribeOnStartSketchModeToFormEvent(wpfContext.BlockForSketchMode);
                    _requestController.UnsubscribeOnUnblockSketchModeToFormEvent(wpfContext.UnblockSketchMode);

                    _requestController.UnsubscribeOnBlockForEditVerticesModeToFormEvent(wpfContext.BlockForEditVerticesMode);
                    _requestController.UnsubscribeOnUnblockForEditVerticesModeToFormEvent(wpfContext.UnblockForEditVerticesMode);

                    _requestController.UnsubscribeOnRequestEnableFormFromChildToFormEvent(wpfContext.OnRequestEnableFormFromChild);
                    _requestController.UnsubscribeOnRequestDisableFormFromChildToFormEvent(wpfContext.OnRequestDisableFormFromChild);

                    _requestController.UnsubscribeOnPlaceOnHostStartedToFormEvent(wpfContext.OnPlaceOnHostStarted);
                    _requestController.UnsubscribeOnPlaceOnHostFinishedToFormEvent(wpfContext.OnPlaceOnHostFinished);
                }

                // The failure filter is detached whether or not this run attached it.
                uiapp.Application.FailuresProcessing -= FailureWarningFilter.ProcessFailures;

                // Inform about detected error.
                System.Windows.Forms.MessageBox.Show(Localizer.Translate("Error. ") + System.Environment.NewLine + System.Environment.NewLine + Localizer.Translate("Hint: Restart plugin or Restart Revit.") + System.Environment.NewLine + exc.ToString(), Localizer.Translate("Error"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

                // Setting Closing makes the finally block take its teardown path instead of
                // submitting again, unless the phase is already Idle.
                AppConfig.SetActiveProfile(ExecutionMode.Closing);
            }
            finally
            {
                // When neither branch applies because the phase is Idle, nothing is submitted and
                // nothing is torn down.
                if (AppConfig.GetActiveProfile() != ExecutionMode.Closing && AppConfig.GetCurrentPhase() != CommandId.Idle)
                {
                    // Submitting the current phase again keeps the loop going, so Revit calls
                    // Execute again for the next step.
                    RevitEventBridge.Submit(AppConfig.GetCurrentPhase());
                }
                else if (AppConfig.GetCurrentPhase() != CommandId.Idle)
                {
                    uiapp.Application.FailuresProcessing -= FailureWarningFilter.ProcessFailures;
                    // When the catch block has already run, undo and detaching happen a second
                    // time on this path.
                    _requestController!.UndoLastOperations();

                    SoftscapeViewModel? viewModel = _windowController!.GetViewModel();
                    if (viewModel != null)
                    {
                        _requestController.UnsubscribeOnBlockDrawingModeToFormEvent(viewModel.BlockForDrawingMode);
                        _requestController.UnsubscribeOnUnblockDrawingModeToFormEvent(viewModel.UnblockDrawingMode);

                        _requestController.UnsubscribeOnStartSketchModeToFormEvent(viewModel.BlockForSketchMode);
                        _requestController.UnsubscribeOnUnblockSketchModeToFormEvent(viewModel.UnblockSketchMode);

                        _requestController.UnsubscribeOnBlockForEditVerticesModeToFormEvent(viewModel.BlockForEditVerticesMode);
                        _requestController.UnsubscribeOnUnblockForEditVerticesModeToFormEvent(viewModel.UnblockForEditVerticesMode);

                        _requestController.UnsubscribeOnRequestEnableFormFromChildToFormEvent(viewModel.OnRequestEnableFormFromChild);
                        _requestController.UnsubscribeOnRequestDisableFormFromChildToFormEvent(viewModel.OnRequestDisableFormFromChild);

                        _requestController.UnsubscribeOnPlaceOnHostStartedToFormEvent(viewModel.OnPlaceOnHostStarted);
                        _requestController.UnsubscribeOnPlaceOnHostFinishedToFormEvent(viewModel.OnPlaceOnHostFinished);

                        // This path also removes the controller's PropertyChanged handler from the
                        // view model; the catch block does not.
                        viewModel.PropertyChanged -= _requestController.OnViewModelPropertyChanged;
                    }

                    _windowController?.CloseView();
                    RevitEventBridge.Shutdown();
                    // AppConfig is reset last, after the bridge shuts down.
                    AppConfig.Initialize();
                }
            }
        }
        #endregion
    }
}
