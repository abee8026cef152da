/*
 * Rebuilds walls from before and after location points after generating test centre-line points.
 * Straight walls go to LineWallCreator.CreateTwoSide, which can change tws, while curved walls
 * only get their points prepared.
 */
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using WalEditorAdvanced;
using WalEditorAdvanced.FreeFormWork;
using WalEditorAdvanced.StorageWork;
using WalEditorAdvanced.TestDataWork;
using WalEditorAdvanced.LineWall;
using Autodesk.Revit.UI;
using WalEditorAdvancedCore;

namespace WalEditorAdvanced.General;

internal static class EditWallWithLocationPoint
{
    public static void Run(
        UIApplication uiapp,
        List<Wall> editWalls,
        List<XYZ> lpB,
        List<XYZ> lpA,
        ref List<Wall> tws)
    {
        TestedDataWorker.GenerateTestCenterLinePoints(editWalls, lpB, lpA);
        // The first wall's curve alone picks the branch for the whole list.
        if (editWalls.ZeroElem().ToiCurve().isLine())
            LineWallCreator.CreateTwoSide(editWalls, lpB, lpA, ref tws);
        else
        {
            PointsPreparatorLocationToVGD.Run(editWalls, lpB, lpA, out _, out _, out _, out _);
        }
    }
}
