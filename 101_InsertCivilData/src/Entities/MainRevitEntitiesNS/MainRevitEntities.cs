/*
 * Holds the Revit application and its active document, both filled by Init; afterwards Document
 * can still be replaced, but UIApp can only be set through Init.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace InsertCivilData.Entities.MainRevitEntitiesNS
{
    internal class MainRevitEntities : IMainRevitEntities
    {
        public Document Document { get; set; }

        public UIApplication UIApp { get; private set; }

        public void Init(UIApplication uiApplication)
        {
            Document = uiApplication.ActiveUIDocument.Document;
            UIApp = uiApplication;
        }
    }
}
