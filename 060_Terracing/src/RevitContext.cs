/*
 * Static holder for the Revit application, UI document, active document, units, a connector and a
 * fixed distance tolerance. Initialize must run from an external command before other code reads
 * these fields, and Reset clears every reference but leaves Tolerance as it was.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

static class RevitContext
{
    public static Application RevitApplication;
    public static UIApplication UiApplication;
    public static UIDocument UiDocument;
    public static Document ActiveDocument;
    public static clOldConnector Connector;
    public static Units Units;
    public static double Tolerance;

    public static void Initialize(ExternalCommandData commandData)
    {
        RevitApplication = commandData.Application.Application;
        UiApplication = commandData.Application;
        UiDocument = UiApplication.ActiveUIDocument;
        ActiveDocument = UiDocument.Document;
        Connector = new clOldConnector(ActiveDocument);
        Units = ActiveDocument.GetUnits();
        // CurveLoopSimplifier uses this as the minimum distance between consecutive points.
        Tolerance = 0.0026;
    }

    public static void Reset()
    {
        RevitApplication = null;
        UiApplication = null;
        UiDocument = null;
        ActiveDocument = null;
        Connector = null;
        Units = null;
    }
}
