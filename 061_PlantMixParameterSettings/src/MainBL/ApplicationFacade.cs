/*
 * Entry point: it resets window and settings state, then queues the current request for
 * RequestHandler through a Revit external event. MakeRequestWithoutForm keeps one shared handler
 * but creates a new ExternalEvent on each call. CloseHandlers drops the handler and disposes the
 * latest event.
 */
using Autodesk.Revit.UI;
using PlantMixParameterSettings.Common;
using PlantMixParameterSettings.Handlers;

namespace PlantMixParameterSettings.MainBL
{
    public static class ApplicationFacade
    {
        private static RequestHandler _handler;
        private static ExternalEvent _exEvent;

        public static void Start(UIApplication uiapp)
        {
            WindowHandler.ResetWin32Window();
            ApplicationSettings.ResetAllSettings();
            _handler = new RequestHandler();
            _exEvent = ExternalEvent.Create(_handler);
            // After the reset CurrentState is Main, so Start always queues the main form.
            MakeRequestWithoutForm(ApplicationSettings.CurrentState);
        }
        public static void MakeRequestWithoutForm(RequestId request)
        {
            if (_handler == null)
                _handler = new RequestHandler();

            _exEvent = ExternalEvent.Create( _handler);
            _handler.Request.Make(request);
            _exEvent.Raise();
        }

        public static void CloseHandlers()
        {
            _handler = null;
            _exEvent?.Dispose();
            _exEvent = null;

        }
    }
}
