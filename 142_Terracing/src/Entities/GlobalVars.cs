/*
 * Caches the Revit application, UI and document handles for a command in static fields. Set must
 * run before any code reads them, and Reset clears them afterwards.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Terracing.Entities
{
    static class GlobalVars
    {
        public static Application App;
        public static UIApplication UIapp;
        public static UIDocument UIdoc;
        public static Document Doc;
        public static clOldConnector clOldConnector;
        public static Units Units;
        public static double ShortCurveTolerance;

        public static void Set(ExternalCommandData commandData)
        {
            App = commandData.Application.Application;
            UIapp = commandData.Application;
            UIdoc = UIapp.ActiveUIDocument;
            Doc = UIdoc.Document;
            // The connector is bound to the document captured just above, so it follows the active
            // document at the time of Set.
            clOldConnector = new clOldConnector(Doc);
            Units = Doc.GetUnits();
            ShortCurveTolerance = 0.0026;
        }

        /// <summary>
        /// ShortCurveTolerance is not cleared and keeps its last value.
        /// </summary>
        public static void Reset()
        {
            App = null;
            UIapp = null;
            UIdoc = null;
            Doc = null;
            clOldConnector = null;
            Units = null;
        }
    }
}
