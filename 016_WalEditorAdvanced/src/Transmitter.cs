/*
 * Shared static state: a path, the UI application and document, a ListUpdaterController created at
 * type initialization, and two values that start null.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WalEditorAdvanced
{
    internal static class Transmitter
    {
        public static string pathToRFT;
        internal static UIApplication uiapp;
        internal static Document doc;
        internal static WalEditorAdvancedServices.ListUpdaterController listUpdaterController = new WalEditorAdvancedServices.ListUpdaterController();
        internal static double? anglePnR = null;
        internal static XYZ vectOffsetPnR = null;
    }
}
