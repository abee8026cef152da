/*
 * Run has an empty body, so calling it leaves the document unchanged.
 */
using Autodesk.Revit.UI;
using WalEditorAdvanced.Common;
using WalEditorAdvancedData;

namespace WalEditorAdvanced.Updaters.WallDeleteUpdater;

internal class RebuilderFamilyInstnceToAbandonedWall
{
    public static void Run(UIApplication app, CuttingManager groups)
    {
    }
}
