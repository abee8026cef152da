/*
 * Passes the ids selected in the active UI document, with the document and groups, to
 * PositionAndRotationMetamorphosisHandler, and does nothing else.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WalEditorAdvanced.Updaters.WallChangeUpdater.Handlers;
using WalEditorAdvancedData;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater.RunMetamorphose;

internal static class PositionAndRotationRunner
{
    public static void Run(UIApplication app, Document document, CuttingManager groups)
    {
        var selectionId = app.ActiveUIDocument.Selection.GetElementIds().ToList();

        PositionAndRotationMetamorphosisHandler.Run(document, groups, selectionId);
    }
}
