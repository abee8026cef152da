/*
 * Returns false and a new, empty trueSingles for any input.
 */
using WalEditorAdvancedData;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater.VariantsChecking;

internal class ThiknessChecker
{
    internal static bool Run(CuttingManager trueGroups, out CuttingManager trueSingles)
    {
        var flag = false;
        trueSingles = new CuttingManager();
        return flag;
    }
}
