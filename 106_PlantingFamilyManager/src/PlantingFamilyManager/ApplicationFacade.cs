/*
 * Starts the tool and passes each request to Revit through an ExternalEvent backed by one shared
 * RequestHandler. Start resets the settings, switches away from views that are neither 3D nor
 * plan, and raises the current state as a request. CloseHandlers drops the handler and the event,
 * then fires ProcessFinished. The handler is created again lazily whenever a caller needs it after
 * CloseHandlers.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PlantingFamilyManager.Handlers;
using System;
using System.Linq;

namespace PlantingFamilyManager
{
    public static class ApplicationFacade {
        private static RequestHandler _handle;
        private static ExternalEvent _extEvent;

        public static event EventHandler ProcessFinished;
        public static Interfaces.ISoftscapeUpdater SoftscapeUpdater { get; set; }
        public static void Start(UIApplication uiapp, bool fromPlantingArea = false) {
            WindowPlacement.ClearOwner();
            ApplicationSettings.ResetAllSettings(uiapp.ActiveUIDocument.Document);
            ApplicationSettings.FromPlantingAreaMode = fromPlantingArea;
            var breakStage = false;
            _handle = new RequestHandler();
            // Any other view type is handed to RestoreView and replaced by the first printable,
            // non-template 3D view. When there is no such view, no request is made and the tool
            // stops here.
            if((
                !(uiapp.ActiveUIDocument.ActiveGraphicalView is View3D) &&
                    !(uiapp.ActiveUIDocument.ActiveGraphicalView is ViewPlan))) {
                _handle.RestoreView(uiapp.ActiveUIDocument.ActiveGraphicalView);
                var view3D = new FilteredElementCollector(uiapp.ActiveUIDocument.Document)
                    .OfClass(typeof(View3D))
                    .Cast<View>()
                    .Where(view => view.CanBePrinted && !view.IsTemplate)
                    .FirstOrDefault();
                if(view3D != null) {
                    uiapp.ActiveUIDocument.ActiveView = view3D;
                }
                else {
                    breakStage = true;
                }
            }
            if(breakStage == false) {
                MakeRequestWithoutForm(ApplicationSettings.CurrentState);
            }
        }

        public static void MakeRequestWithoutForm(RequestId request) {
            if(_handle == null) {
                _handle = new RequestHandler();
            };
            // Each request creates a new ExternalEvent. Raise only queues it, so the handler runs
            // later, when Revit calls it.
            _extEvent = ExternalEvent.Create(_handle);
            _handle.Request.Make(request);
            _extEvent.Raise();
        }

        public static void CloseHandlers() {
            _handle = null;
            if(_extEvent != null) {
                _extEvent.Dispose();
                _extEvent = null;
            }

            OnProcessFinished();
        }
        public static ExternalEvent GetExternalEvent() {
            ExternalEvent hendlerReplaceType = null;
            if(_handle == null) {
                _handle = new RequestHandler();
            }
            // Returns a new event on each call, and the caller keeps it, since it is not stored
            // here.
            hendlerReplaceType = ExternalEvent.Create(_handle);
            return hendlerReplaceType;
        }
        private static void OnProcessFinished() {
            ProcessFinished?.Invoke(null, EventArgs.Empty);
        }
    }
}
