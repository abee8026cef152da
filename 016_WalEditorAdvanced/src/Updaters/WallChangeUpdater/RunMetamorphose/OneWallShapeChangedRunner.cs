/*
 * Starts a rebuild after one wall changed shape: it shows a progress form, stops the document's
 * updater controller and asks the handler for wall profile creators. It then hands the groups,
 * creators and form to a RebuilderEE that runs as an external event.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WalEditorAdvanced.Common;
using WalEditorAdvanced.Forms;
using WalEditorAdvanced.Updaters.WallChangeUpdater.ExternalEventsAndOther;
using WalEditorAdvanced.Updaters.WallChangeUpdater.Handlers;
using WalEditorAdvancedData;
using WallCastCreator.Common;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater.RunMetamorphose;

internal static class OneWallShapeChangedRunner
{
    public static void Run(Document document, CuttingManager groups)
    {
        frmProgress frmProgress = null;
        List<WallProfileCreator> wpcs = null;
        try
        {
            frmProgress = Utility.RunForm();
            Transmitter.listUpdaterController.Stop(document);
            OneWallShapeChangedHandler.Run(groups, out wpcs);
        }
        catch (Exception ex)
        {
            ex.ToString();
        }

        // This runs whether or not the try block threw.
        ExternalEventRunner.Run(ExternalEvent.Create(new RebuilderEE(groups, wpcs, frmProgress)));
    }
}
