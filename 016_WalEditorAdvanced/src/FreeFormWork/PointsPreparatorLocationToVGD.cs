/*
 * Prepares top and bottom point rows for each wall in a chain and joins them into four long lists.
 * Points taken from the walls correct the caller's rows. DropSplitterPairLftRght then splits them
 * into one pair per wall. Each wall's WallData is sorted along the wall curve and run through
 * WallGeometryDataCreator. Its VGD lists are then appended or prepended, depending on whether they
 * continue the chain built so far.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using WalEditorAdvanced.Enums;
using WalEditorAdvanced.PointsWork;
using WalEditorAdvancedData;

namespace WalEditorAdvanced.FreeFormWork;

internal static class PointsPreparatorLocationToVGD
{
    /// <summary>
    /// Distance within which the last collected top-left point and a wall's first VGD.lft point
    /// count as joined.
    /// </summary>
    const double _delta = 0.000001;

    public static void Run(List<Wall> walls,
        List<XYZ> lftPntsAll,
        List<XYZ> rghtPntsAll,
        out List<XYZ> lftTopAll,
        out List<XYZ> rghtTopAll,
        out List<XYZ> lftBotAll,
        out List<XYZ> rghtBotAll)
    {
        lftTopAll = new List<XYZ>();
        lftBotAll = new List<XYZ>();
        rghtTopAll = new List<XYZ>();
        rghtBotAll = new List<XYZ>();

        var lftAll = GetAllPointsForFreeFormWalls(walls);

        GetHomogeneousAllPointsFreeFormWall(lftPntsAll, rghtPntsAll, lftAll, out var lftPAll, out var rghtPAll, out var lftPAll2, out var rghtPAll2);

        // The result is read by wall index, so it needs at least walls.Count entries in wall
        // order.
        var pairLftRghtPnts = DropSplitterPairLftRght.Run(lftPAll, lftPAll2, rghtPAll, rghtPAll2, 0.001);

        for (int i = 0; i < walls.Count; i++)
        {
            var wData = new WallData(walls[i], pairLftRghtPnts[i].lftTop);
            var wDataLftBot = new WallData(walls[i], pairLftRghtPnts[i].lftBot);

            var curve = Fn.ToiCurve(wData.wall);

            wData.TopoProfile = Fn.SortPointsByCurve(wData.TopoProfile, curve);
            wDataLftBot.TopoProfile = Fn.SortPointsByCurve(wDataLftBot.TopoProfile, curve);

            // Bottom data are built before top, and both were sorted with the same curve.
            WallGeometryDataCreator.Run(wDataLftBot, TopBottom.Bottom, double.PositiveInfinity);
            WallGeometryDataCreator.Run(wData, TopBottom.Top, double.PositiveInfinity);

            // Appends when the new wall starts where the collected chain ends, and otherwise puts
            // the wall at the front. The bottom lists follow the top-left decision, so all four
            // stay aligned.
            if (lftTopAll.Count == 0 || CheckInvertOrder(_delta, lftTopAll, wData))
            {
                lftTopAll.AddRange(Fn.Clone(wData.VGD.lft));
                rghtTopAll.AddRange(Fn.Clone(wData.VGD.rght));
                lftBotAll.AddRange(Fn.Clone(wDataLftBot.VGD.lft));
                rghtBotAll.AddRange(Fn.Clone(wDataLftBot.VGD.rght));
            }
            else
            {
                lftTopAll.InsertRange(0, Fn.Clone(wData.VGD.lft));
                rghtTopAll.InsertRange(0, Fn.Clone(wData.VGD.rght));
                lftBotAll.InsertRange(0, Fn.Clone(wDataLftBot.VGD.lft));
                rghtBotAll.InsertRange(0, Fn.Clone(wDataLftBot.VGD.rght));
            }
        }
    }

    private static void GetHomogeneousAllPointsFreeFormWall(
        List<XYZ> lftPntsAll,
        List<XYZ> rghtPntsAll,
        List<XYZ> lftP,
        out List<XYZ> lftPAll_Result,
        out List<XYZ> rghtPAll_Result,
        out List<XYZ> lftPAll_Result2,
        out List<XYZ> rghtPAll_Result2)
    {
        // The outputs are the caller's own list objects, not copies. Both left outputs are one
        // list and both right outputs are another, so each list goes through PointsCorrector.Run
        // twice with tolerance 1e-05.
        lftPAll_Result = lftPntsAll;
        rghtPAll_Result = rghtPntsAll;
        lftPAll_Result2 = lftPntsAll;
        rghtPAll_Result2 = rghtPntsAll;

        PointsCorrector.Run(lftP, lftPAll_Result, 1e-05);
        PointsCorrector.Run(lftP, rghtPAll_Result, 1e-05);
        PointsCorrector.Run(lftP, lftPAll_Result2, 1e-05);
        PointsCorrector.Run(lftP, rghtPAll_Result2, 1e-05);
    }

    private static List<XYZ> GetAllPointsForFreeFormWalls(List<Wall> wFreeFormAll)
    {
        var lftP = new List<XYZ>();
        wFreeFormAll.ForEach(delegate(Wall w)
        {
            // IsRight picks the side: GetRghtPnts when true, GetLftPnts otherwise.
            var lPw = !Fn.GetDirWall(w).IsRight ? Fn.GetLftPnts(w, true) : Fn.GetRghtPnts(w, true);

            lftP.AddRange(Fn.Clone(lPw));
        });
        return lftP;
    }
    private static bool CheckInvertOrder(double deltaCorrectorPoints, List<XYZ> lftAdd, WallData wData)
    {
        // True means continuation: the last collected point lies within the tolerance of the
        // wall's first VGD.lft point. The caller checks for an empty list before calling.
        return Fn.LastElem(lftAdd).DistanceTo(Fn.ZeroElem(wData.VGD.lft)) < deltaCorrectorPoints;
    }
    /// <summary>
    /// Drops the last point from all four lists together so they keep equal lengths. Each list must
    /// be non-empty.
    /// </summary>
    private static void RemoveLastElem(List<XYZ> lftAdd, List<XYZ> rghtAdd, List<XYZ> lftKeepBot, List<XYZ> rghtKeepBot)
    {
        lftAdd.RemoveAt(lftAdd.Count - 1);
        lftKeepBot.RemoveAt(lftKeepBot.Count - 1);
        rghtAdd.RemoveAt(rghtAdd.Count - 1);
        rghtKeepBot.RemoveAt(rghtKeepBot.Count - 1);
    }
}
