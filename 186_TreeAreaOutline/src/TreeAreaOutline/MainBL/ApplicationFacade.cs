/*
 * Starts and stops the modeless planting-region window and routes work into Revit through an
 * ExternalEvent bound to a RequestHandler. Start resets settings, shows and positions the window,
 * stores the window, document and application in GlobalSettings, enables key interception, and
 * then raises the current state as the first request. CloseForm and CloseHandlers release the
 * handler and the event.
 */
using Autodesk.Revit.UI;
using TreeAreaOutline.Handlers.ApplicationHandlers;
using TreeAreaOutline.Handlers.WindowsHandlers;
using TreeAreaOutline.PlantingRegionWPF;
using TreeAreaOutline.Settings;

namespace TreeAreaOutline.MainBL
{
    public static class ApplicationFacade
    {
        private static RequestHandler RequestHandler;
        private static ExternalEvent ExternalEvent;

        /// <summary>
        /// Starts all classes
        /// </summary>
        /// <param name="uiapp"></param>
        public static void Start(UIApplication uiapp)
        {
            GlobalSettings.ResetAllSettings();
            RequestHandler = new RequestHandler();
            ExternalEvent = ExternalEvent.Create(RequestHandler);
            var wpf = new PlantingRegion(uiapp.ActiveUIDocument.Document);
            wpf.Show();
            WindowHandler.SetRevitAsFather(wpf, uiapp);
            WindowHandler.SetStartPosition(wpf, uiapp);

            // These globals are filled before MakeRequestWithoutForm raises the first event.
            GlobalSettings.MainForm = wpf;
            GlobalSettings.Doc = uiapp.ActiveUIDocument.Document;
            GlobalSettings.Uiapp = uiapp;

            GlobalSettings.KeyInterceptionByAutoHotkey.Enable();

            MakeRequestWithoutForm(GlobalSettings.CurrentState);
        }

        public static void MakeRequestWithoutForm(RequestId request)
        {
            if (RequestHandler == null)
            {
                RequestHandler = new RequestHandler();
            }
            // A new ExternalEvent is created for every request and bound to the same handler. The
            // request is stored before Raise, which only queues the event; Revit calls the handler
            // later, when it is idle.
            ExternalEvent = ExternalEvent.Create(RequestHandler);
            RequestHandler.Request.Make(request);
            ExternalEvent.Raise();
        }

        public static void CloseHandlers()
        {
            RequestHandler = null;
            // The event is disposed only if it exists, so repeated calls do nothing further.
            if (!(ExternalEvent is null))
            {
                ExternalEvent.Dispose();
                ExternalEvent = null;
            }
        }

        public static void CloseForm()
        {
            if (!(GlobalSettings.MainForm is null))
            {
                GlobalSettings.MainForm.Close();
            }
            GlobalSettings.MainForm = null;
            RequestHandler = null;
            ExternalEvent.Dispose();
            ExternalEvent = null;
        }
    }
}
