/*
 * Holds the active Revit document and the UIApplication; Init must run before either is read, and
 * Document stays settable afterwards.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace InsertCivilData.Entities.MainRevitEntitiesNS;

internal class MainRevitEntities : IMainRevitEntities
{
    public Document Document { get; set; }
    public UIApplication UIApp { get; private set; }

    public void Init(UIApplication uiApplication)
    {
        Document =  uiApplication.ActiveUIDocument.Document;
        UIApp = uiApplication;
    }
}
