/*
 * Runs an ImportListStarter against the active document: Init must succeed before Start is called,
 * and the imported Points are read afterwards.
 */
using System.Runtime;
using System.Security.Cryptography;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ImportList.Commands;

namespace UltimateTopographyEditTool.TestCommandsNS;

[Transaction(TransactionMode.Manual)]
public class TestCommand: IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        var doc = commandData.Application.ActiveUIDocument.Document;
        MainCommand(doc);
        return Result.Succeeded;

    }

    private void MainCommand(Document document)
    {
        var importList = new ImportListStarter(document, true);
        // When Init returns false, Start is skipped and Execute still returns Succeeded.
        if (!importList.Init())
            return;
        importList.Start();
        var points = importList.Points;
    }
}
