/*
 * Starts a chain-break rebuild: opens a progress form and stops the updaters. It runs
 * ChainBreakMetamorphosisHandler at once to split the CuttingManager, then raises a RebuilderEE
 * event that rebuilds instances, closes the form and restarts the updaters.
 */
using System.Collections.Generic;
using Autodesk.Revit.UI;

using Autodesk.Revit.DB;

using WalEditorAdvanced.Common;
using WalEditorAdvanced.Updaters.WallChangeUpdater.ExternalEventsAndOther;

using WalEditorAdvancedData;

using WalEditorAdvanced.Updaters.WallChangeUpdater.Handlers;

using WallCastCreator.Common;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater.RunMetamorphose
{
    internal static class ChainBreakRunner
    {
        public static void Run(Document doc, CuttingManager cuttingManagerToOneShape)
        {
            var form = Utility.RunForm();
            Transmitter.listUpdaterController.Stop(doc, false);
            // The handler runs synchronously here, before the event is raised; only the rebuild
            // waits for Revit.
            var ee = ExternalEvent.Create(new RebuilderEE(ChainBreakMetamorphosisHandler.Run(doc, cuttingManagerToOneShape, out List<WallProfileCreator> pnts), pnts, form));
            ExternalEventRunner.Run(ee);
        }
    }
}
