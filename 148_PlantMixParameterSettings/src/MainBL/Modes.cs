/*
 * Entry points for two commands: one shows the settings window modally for the active document,
 * the other starts tag family editing at the path held in ApplicationSettings.
 */
using Autodesk.Revit.UI;
using PlantMixParameterSettings.PlantMixParameterWPF;
using Document = Autodesk.Revit.DB.Document;

namespace PlantMixParameterSettings.MainBL;

public static class Modes
{
    public static void MainFormMode(UIApplication uiapp, bool isСontinuation)
    {
        UIDocument uidoc = uiapp.ActiveUIDocument;
        Document doc = uidoc.Document;
        PlantMixParameterWindow mainWindow = new PlantMixParameterWindow(uidoc, doc, isСontinuation);
        mainWindow.ShowDialog();
    }

    public static void CreateAndEditFamily(UIApplication uiapp)
    {
        Document doc = uiapp.ActiveUIDocument.Document;
        TagEditorBL.EditFamilyMode(doc, Handlers.ApplicationSettings.PathForFamily);
    }
}
