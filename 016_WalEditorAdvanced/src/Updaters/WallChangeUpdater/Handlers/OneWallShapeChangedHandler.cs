/*
 * Computes wall profiles for every cutting with Utility.GetPoints and returns them in pnts, then
 * saves each wall's current tracker parameters to storage, the same order WallProfileCreatolGetter
 * uses.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using System.Collections.Generic;
using System.Linq;

using WalEditorAdvanced.Common;
using WalEditorAdvanced.General;
using WalEditorAdvanced.StorageWork;
using WalEditorAdvanced.Updaters.WallChangeUpdater.Handlers;

using WalEditorAdvancedData;

using WallCastCreator.Common;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater.Handlers
{
    internal partial class OneWallShapeChangedHandler
    {
        private static double tol = 1E-05;
        internal static void Run(CuttingManager cuttingManager, out List<WallProfileCreator> pnts)
        {
            pnts = Utility.GetPoints(cuttingManager);
            cuttingManager.listCutting.ForEach(c => c.wallAndFis.Select(w => w.Item1).ToList().ForEach(SaveWallTrackerParametersToStorage.SaveToStorage));
        }
    }
}
