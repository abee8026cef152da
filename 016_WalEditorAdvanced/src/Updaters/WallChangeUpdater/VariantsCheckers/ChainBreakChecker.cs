/*
 * Finds groups whose walls no longer form a continuous chain. Each pair of neighbouring walls is
 * tested with TouchPlace, every group with a chain break is copied into trueSingles, and Run
 * returns true if at least one group was found.
 */
using WalEditorAdvanced.IoC;
using WalEditorAdvancedData;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater.VariantsCheckers;

internal static class ChainBreakChecker
{
    private static double eps = 0.00001;

    internal static bool Run(CuttingManager trueGroups, out CuttingManager trueSingles)
    {
        var flag = false;
        trueSingles = new CuttingManager();
        for (var i = 0; i < trueGroups.listCutting.Count; i++)
        {
            var cutting = trueGroups.listCutting[i];
            var isChainBreak = false;

            // Each wall is paired with the next one in list order, so three walls give two tests
            // and a single-wall group is never marked.
            for (var j = 0; j < cutting.wallAndFis.Count - 1; j++)
            {
                var icurve = cutting.wallAndFis[j].Item1.ToiCurve();
                var icurveNext = cutting.wallAndFis[j + 1].Item1.ToiCurve();
                if (icurve.TouchPlace(icurveNext, 3) == Fn.TouchPlaceValue.chainBreak)
                {
                    isChainBreak = true;
                    break;
                }
            }

            if (isChainBreak)
            {
                trueSingles.Add(cutting);
                flag = true;
            }
        }

        return flag;
    }
}
