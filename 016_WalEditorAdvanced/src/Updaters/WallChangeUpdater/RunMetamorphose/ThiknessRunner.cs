using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WalEditorAdvanced.Common;
using WalEditorAdvanced.Forms;
using WalEditorAdvanced.Updaters.WallChangeUpdater.ExternalEventsAndOther;
using WalEditorAdvancedData;
using WallCastCreator.Common;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater.RunMetamorphose;

internal static class ThiknessRunner
{
    /// <summary>
    /// Follows the same steps as the one-wall runner. If the getter throws, no rebuild event is
    /// queued: the progress form is closed and the updater runs again here, as the rebuild would
    /// do, and the exception goes on to the caller.
    /// </summary>
    public static void Run(UIApplication app, Document document, CuttingManager groups)
    {
        var frmProgress = Utility.RunForm();
        Transmitter.listUpdaterController.Stop(document);

        List<WallProfileCreator> wpcs;
        try
        {
            wpcs = WallProfileCreatolGetter.Run(app, groups);
        }
        catch
        {
            frmProgress.Close();
            Transmitter.listUpdaterController.Run(document);
            throw;
        }
        ExternalEventRunner.Run(ExternalEvent.Create(new RebuilderEE(groups, wpcs, frmProgress)));
    }
}
