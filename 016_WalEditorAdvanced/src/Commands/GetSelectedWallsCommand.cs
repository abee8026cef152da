/*
 * Shows, in a modal dialog, the wall ids stored on the first selected element. The first selected
 * id is resolved to a FamilyInstance, wrapped in ElementStorage, and its wallIds value is read for
 * the dialog.
 */
using System;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WalEditorAdvanced.StorageWork;
using WalEditorAdvanced.Forms;

namespace WalEditorAdvanced.Commands;

using static StorageWork.SFN.FI;


[TransactionAttribute(TransactionMode.Manual)]
public class GetSelectedWallsCommand : IExternalCommand
{
    public Result Execute(
        ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        // Any exception ends the command as Failed, including an empty selection, where index 0
        // does not exist.
        try
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;
            
            ElementId elementIdSelected = commandData.Application.ActiveUIDocument.Selection.GetElementIds().ToList()[0];
            
            ElementStorage es1 = new(elementIdSelected.ToElement(doc).ToFamilyInstance());

            new frmWallsInFiStorageViewer(es1.VRead(wallIds)).ShowDialog();
        }
        catch (Exception)
        {
            return Result.Failed;
        }

        return Result.Succeeded;
    }
}
