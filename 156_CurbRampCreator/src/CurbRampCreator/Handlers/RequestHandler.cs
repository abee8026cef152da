using System;
using Autodesk.Revit.UI;
using CurbRampCreator.Main;

namespace CurbRampCreator.Handlers
{
    /// <summary>
    /// Runs the queued requests of the curb ramp window inside the host's API context and raises
    /// the next one from the current state, so the session loops until the window closes it.
    /// </summary>
    public class RequestHandler : IExternalEventHandler
    {
        private readonly Request m_request = new Request();

        public Request Request => m_request;

        public string GetName() => "CurbRampCreator_Request";

        /// <summary>
        /// The first request (None, from the reset settings) opens the window; until the window
        /// has published its view model the loop only waits. An undo or redo asked for by the
        /// window runs before the pick of the current ramp mode.
        /// </summary>
        public void Execute(UIApplication uiapp)
        {
            try
            {
                RequestId request = Request.Take();
                ApplicationSettings.FileVersion = uiapp.Application.VersionNumber;

                if (request == RequestId.None)
                {
                    Modes.ShowCurbRampForm(uiapp);
                }
                else if (ApplicationSettings.CurbRampViewModel != null)
                {
                    if (ApplicationSettings.UndoRedoMode != UndoRedoMode.None)
                    {
                        Modes.UndoRedoMode(uiapp, ApplicationSettings.UndoRedoMode);
                    }
                    else
                    {
                        Modes.CurbCreatorMode(uiapp);
                    }
                }

                if (ApplicationSettings.GlobalType != GlobalType.Exit)
                {
                    ApplicationFacade.MakeRequestWithoutForm(ApplicationSettings.CurrentState);
                }
            }
            catch (Exception ex)
            {
                TaskDialog.Show(GetName(), ex.Message);
                ApplicationSettings.GlobalType = GlobalType.Exit;
            }
            finally
            {
                if (ApplicationSettings.GlobalType == GlobalType.Exit)
                {
                    ApplicationFacade.CloseHandlers();
                }
            }
        }
    }
}
