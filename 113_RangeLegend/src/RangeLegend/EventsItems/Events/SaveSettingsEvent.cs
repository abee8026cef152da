/*
 * Keeps one shared external event and its settings-saving handler in static fields. CreateInstance
 * must run before GetInstance or GetHandler, and each call replaces both.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RangeLegend.EventsItems.Handlers;

namespace RangeLegend.EventsItems.Events {
    public class SaveSettingsEvent {
        private static ExternalEvent ActionEvent;
        private static SaveSettingsHandler handler;

        public SaveSettingsEvent() {
        }

        public static ExternalEvent GetInstance() {
            return ActionEvent;
        }

        public static SaveSettingsHandler GetHandler() {
            return handler;
        }

        public static void CreateInstance(Document doc) {
            handler = new SaveSettingsHandler(doc);
            ActionEvent = ExternalEvent.Create(handler);
        }
    }
}
