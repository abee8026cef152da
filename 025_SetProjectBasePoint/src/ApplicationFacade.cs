using Autodesk.Revit.UI;
using SetProjectBasePoint.Handlers;

namespace SetProjectBasePoint
{
    /// <summary>
    /// Routes requests to the host through one shared handler and external event.
    /// </summary>
    public static class ApplicationFacade
    {
        private static RequestHandler reqHandler;
        private static ExternalEvent exEv;
        /// <summary>
        /// Starts a run of the tool: settings from a clean state, then the request that opens the
        /// main window.
        /// </summary>
        public static void Start(UIApplication uiapp)
        {
            ApplicationSettings.ResetAllSettings();
            ApplicationSettings.CloseWithOK = true;
            MakeRequestWithoutForm(RequestId.SetProjectBasePoint);
        }
        public static void MakeRequestWithoutForm(RequestId request)
            {
                if (reqHandler == null) reqHandler = new RequestHandler();
                // A new ExternalEvent is created on every request, while the handler is created
                // once and reused.
                exEv = ExternalEvent.Create(reqHandler);
                reqHandler.Request.Make(request);
                exEv.Raise();
            }
        /// <summary>
        /// Drops both references so the next request creates a fresh handler.
        /// </summary>
        public static void CloseHandlers()
        {
            if (exEv == null) return;
            exEv.Dispose();
            exEv = null;
            reqHandler = null;
        }
    }
}
