/*
 * Moves every family instance of each wall entry to that wall's insert point from
 * Utility.GetInsertPoint and then saves the wall's tracker, with the updaters stopped for the
 * pass. Instances take the insert point itself and keep no offset from the stored tracker point.
 */
using Autodesk.Revit.DB;

using System.Collections.Generic;

using WalEditorAdvanced.Common;
using WalEditorAdvanced.General;
using WalEditorAdvanced.StorageWork;

using WalEditorAdvancedData;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater.Handlers
{
    internal static class PositionMetamorphosisHandler
    {
        public static void Run(Document doc, CuttingManager cuttingManager)
        {
            Transmitter.listUpdaterController.Stop(doc, false);
            for (int i = 0; i < cuttingManager.listCutting.Count; i++)
            {
                for (int j = 0; j < cuttingManager.listCutting[i].wallAndFis.Count; j++)
                {
                    var wall = cuttingManager.listCutting[i].wallAndFis[j].Item1;
                    var walls = new List<Wall>(){ wall };
                    // Computed once per wall, before its tracker is saved, and shared by all of
                    // that wall's instances.
                    var insertPnt = Utility.GetInsertPoint(walls);
                    cuttingManager.listCutting[i].wallAndFis[j].Item2.ForEach(fi => fi.MoveTo(insertPnt, false, false));
                    SaveWallTrackerParametersToStorage.Run(walls);
                }
            }
            Transmitter.listUpdaterController.Run(doc, false);
        }
    }
}
