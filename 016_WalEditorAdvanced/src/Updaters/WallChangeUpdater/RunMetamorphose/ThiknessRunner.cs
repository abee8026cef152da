using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WalEditorAdvanced.Common;
using WalEditorAdvanced.Forms;
using WalEditorAdvanced.Updaters.WallChangeUpdater.ExternalEventsAndOther;
using WalEditorAdvancedData;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater.RunMetamorphose;

internal static class ThiknessRunner
{
    /// <summary>
    /// Follows the same steps as the one-wall runner, but nothing is caught: if the getter throws,
    /// no rebuild event is queued.
    /// </summary>
    public static void Run(UIApplication app, Document document, CuttingManager groups)
    {
        var frmProgress = Utility.RunForm();
        Transmitter.listUpdaterController.Stop(document);

        var wpcs = WallProfileCreatolGetter.Run(app, groups);
        ExternalEventRunner.Run(ExternalEvent.Create(new RebuilderEE(groups, wpcs, frmProgress)));
    }
}
