namespace AssemblyContentParameterSettings.MainBL
{
    using Autodesk.Revit.UI;
    using Handlers;

    /// <summary>
    /// Facade is a design pattern, that provides access to parts of the functionality of application.
    /// </summary>
    public static class ApplicationFacade
    {
        private static RequestHandler handler;
        private static ExternalEvent exEvent;

        /// <summary>
        /// Begin working with plugin.
        /// </summary>
        /// <param name="uiapp">Type parameter. Current UIApplication for deal with.</param>
        public static void Start(UIApplication uiapp)
        {
            // Window and settings state are reset before the handler is created, so the first
            // request always starts from RequestId.Main.
            WindowHandler.ResetWin32Window();
            ApplicationSettings.ResetAllSettings();
            handler = new RequestHandler();
            exEvent = ExternalEvent.Create(handler);
            MakeRequestWithoutForm(ApplicationSettings.CurrentState);
        }

        /// <summary>
        /// Make request without <see cref="AsmblMainForm"/> reference.
        /// </summary>
        /// <param name="request">Type parameter. Command to write to the request.</param>
        public static void MakeRequestWithoutForm(RequestId request)
        {
            if (handler == null)
            {
                handler = new RequestHandler();
            }

            // A new ExternalEvent is created on every request, and the earlier one is neither
            // disposed nor kept.
            exEvent = ExternalEvent.Create(handler);
            handler.Request.Make(request);
            exEvent.Raise();
        }

        /// <summary>
        /// Close handlers for requests.
        /// </summary>
        public static void CloseHandlers()
        {
            // A later MakeRequestWithoutForm builds a new handler, so requests still work after
            // closing.
            handler = null;
            if (exEvent != null)
            {
                exEvent.Dispose();
                exEvent = null;
            }
        }
    }
}
