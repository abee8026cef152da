using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ModifyTopography.Common.Settings
{
    /// <summary>
    /// The host session the tool works in: the application, the active UI document and its
    /// document. Reset forgets them when the tool finishes.
    /// </summary>
    internal static class GlobalSettings
    {
        public static UIApplication UIapplication;
        public static UIDocument UIdocument;
        public static Application Application;
        public static Document Document;

        public static void Reset()
        {
            UIapplication = null;
            UIdocument = null;
            Application = null;
            Document = null;
        }
    }
}
