/*
 * Keeps the current Revit application, UI application, active UI document and document in static
 * fields for other code to read. Set fills all four from one command call, and Reset nulls them
 * again. They stay valid only until the next Set or Reset.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ViewRangeControl.Entities {
    internal static class GlobalVars {
        public static Application App;
        public static UIApplication UIapp;
        public static UIDocument UIdoc;
        public static Document Doc;

        public static void Set(ExternalCommandData commandData) {
            App = commandData.Application.Application;
            UIapp = commandData.Application;
            UIdoc = UIapp.ActiveUIDocument;
            Doc = UIdoc.Document;
        }

        public static void Reset() {
            App = null;
            UIapp = null;
            UIdoc = null;
            Doc = null;
        }
    }
}
