/*
 * Selects groups that only moved as a whole. Each wall's stored tracker points and its current
 * three points both go through the IoC recalculator, each with its own reference point, and are
 * compared with a 0.0001 tolerance. Groups where every wall matches go to trueSingles, and the
 * result tells whether any did.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using WalEditorAdvanced.Common;
using WalEditorAdvanced.IoC;
using WalEditorAdvanced.StorageWork;
using WalEditorAdvancedData;
using SFN = WalEditorAdvanced.StorageWork.SFN;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater.VariantsCheckers;

internal class PositionChecker
{
    /// <returns>может ли быть произведена перестройка данным типом перемещений</returns>
    internal static bool Run(CuttingManager trueGroups, out CuttingManager trueSingles)
    {
        var flag = false;
        trueSingles = new CuttingManager();
        for (var i = 0; i < trueGroups.listCutting.Count; i++)
        {
            var cutting = trueGroups.listCutting[i];
            XYZ start = null;
            // The reference for current points is the insert point of all current walls in the
            // group, computed once per group.
            var insertPoint = Utility.GetInsertPoint(cutting.wallAndFis.Select(i => i.Item1).ToList());
            var rc = true;
            for (var j = 0; j < cutting.wallAndFis.Count; j++)
            {
                var wall = cutting.wallAndFis[j].Item1;

                var wt = readWallTracker(wall);
                // The reference for stored points comes from the first wall's tracker only and is
                // reused for the other walls of the group.
                if (j == 0) start = Utility.GetInsertPoint(wt.pnts);

                var pnts_toTracker = Fn.Clone(wt.pnts);
                pnts_toTracker = IoCContainer.Recalculator.Recalculate(pnts_toTracker, start);

                var pnts_fromWall = wall.GetThreeWallPoint();
                pnts_fromWall = IoCContainer.Recalculator.Recalculate(pnts_fromWall, insertPoint);
                if (!pnts_toTracker.CompareEx(pnts_fromWall, 0.0001))
                {
                    rc = false;
                    break;
                }
            }

            if (rc)
            {
                trueSingles.Add(cutting);
                flag = true;
            }
        }

        return flag;
    }

    /// <summary>
    /// Читает данные сохраненнные в трекере, стены
    /// Если этих данных не существует - выбрасывает исключение
    /// </summary>
    private static WallTracker readWallTracker(Wall wall)
    {
        var es = new ElementStorage(wall);

        var data = es.VRead(SFN.Wll.tracker);
        // A blank tracker string throws, which ends Run for every remaining group.
        if (data.Trim() == string.Empty) throw new Exception();

        var wt = new WallTracker(data);
        return wt;
    }
}
