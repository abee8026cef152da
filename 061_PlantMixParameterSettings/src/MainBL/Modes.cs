/*
 * Entry points that take the UIApplication: one shows the settings window modally for the active
 * document, passing on whether it continues an earlier run, and the other starts creating a new
 * tag family at ApplicationSettings.PathForFamily through TagEditorBL.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using PlantMixParameterSettings.Handlers;
using PlantMixParameterSettings.PlantMixParameterWPF;

namespace PlantMixParameterSettings.MainBL
{
    using Autodesk.Revit.ApplicationServices;

    public static class Modes
    {
        public static void MainFormMode(UIApplication uiapp, bool isСontinuation)
        {
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;
            PlantMixParameterWindow plantMixParameterWindow = new PlantMixParameterWindow(uidoc, doc,
                isСontinuation);
            plantMixParameterWindow.ShowDialog();
        }

        public static void CreateAndEditFamily(UIApplication uiapp)
        {
            Document activeDoc = uiapp.ActiveUIDocument.Document;
            TagEditorBL.EditFamilyMode(activeDoc, ApplicationSettings.PathForFamily);
        }
    }
}
