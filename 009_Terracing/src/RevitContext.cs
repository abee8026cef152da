/*
 * Static Revit state shared across the add-in; the settings window reads the application,
 * document, unit converter and project units from here, so they must be set before it opens.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal static class RevitContext
{
    public static Application RevitApplication;
    public static UIApplication UiApplication;
    public static UIDocument ActiveUiDocument;
    public static Document ActiveDocument;
    public static clOldConnector UnitsConverter;
    public static Units ProjectUnits;
    public static double SharedDouble;
}
