/*
 * Creates void family instances for a wall's top and bottom solids, then fits the wall to them.
 * The tuple Run handles only Correlation.New. It creates the instances, raises or lowers the wall
 * from the Z range of its solids, and cuts it with each instance list. The list Run only sets its
 * outputs to null.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using WalEditorAdvanced.Enums;
using WalEditorAdvanced.FamilyWork;
using WalEditorAdvanced.TestDataWork;
using WalEditorAdvanced.WallWork;
using WalEditorAdvancedData;

namespace WalEditorAdvanced.General
{
    internal static class GetNewOrExistorMixedFi
    {
        public static void Run(
            LstPairSolid pairSolids,
            List<Wall> walls,
            XYZ outerNormal,
            Correlation correlation,
            out FamilyInstance fis,
            out FamilyInstance fib)
        {
            // Both outputs come back null whatever the inputs are, so callers of this overload
            // receive no instances.
            fis = null;
            fib = null;
        }

        private static void UpdateWallFlatness(
            (Wall wall, List<Solid> topSolidList, List<Solid> botSolidList) pairSolid,
            List<FamilyInstance> fibis)
        {
            WalEditorAdvancedData.WallFlatness flatness = pairSolid.GetFlatness();
            // NONE means neither list holds solids, so the wall is neither resized nor cut.
            if (flatness.flatnessSides == FlatnessSides.NONE)
                return;
            Wall wall = pairSolid.wall;
            // The wall reaches 0.2 into the voids: from 0.2 below the highest bottom solid to 0.2
            // above the lowest top solid. With a bottom max of 3.0 and a top min of 10.0 it becomes
            // 2.8 to 10.2. A missing side reads as 0 and is left as it is.
            WallResizer.Change(wall,
                pairSolid.topSolidList.GetMinZ() + 0.2,
                pairSolid.botSolidList.GetMaxZ() - 0.2,
                flatness);
            // Run calls this once for each instance list. The wall is therefore resized twice with
            // the same heights and cut by the top instances and then the bottom ones.
            VoidWallCutter.Cut(fibis, wall);
        }

        /// <summary>
        /// Takes the highest Z across all solids from Fn.GetMaxMinZ and discards the minimum.
        /// </summary>
        private static double GetMaxZ(this List<Solid> solids)
        {
            if (solids == null || solids.Count == 0)
                return 0;
            Fn.GetMaxMinZ(solids, out var maxZ, out var _);
            return maxZ;
        }

        private static double GetMinZ(this List<Solid> solids)
        {
            if (solids == null || solids.Count == 0)
                return 0;
            Fn.GetMaxMinZ(solids, out var _, out var minZ);
            return minZ;
        }

        /// <summary>
        /// The combined check must come first, or a wall with both lists filled would be reported
        /// as LEFT0. Both lists non-empty gives TOP_BOT, only bottom gives LEFT0, only top gives
        /// LEFT1, and neither gives NONE.
        /// </summary>
        private static WalEditorAdvancedData.WallFlatness GetFlatness(
            this (Wall wall, List<Solid> topSolidList, List<Solid> botSolidList) pairSolid)
        {
            var wallFlatness = new WalEditorAdvancedData.WallFlatness();
            if (pairSolid.topSolidList is not null &&
                pairSolid.botSolidList is not null &&
                pairSolid.topSolidList.Count > 0 &&
                pairSolid.botSolidList.Count > 0)
            {
                wallFlatness.flatnessSides = FlatnessSides.TOP_BOT;
                return wallFlatness;
            }

            if (pairSolid.botSolidList is not null && pairSolid.botSolidList.Count > 0)
            {
                wallFlatness.flatnessSides = FlatnessSides.LEFT0;
                return wallFlatness;
            }

            if (pairSolid.topSolidList is not null && pairSolid.topSolidList.Count > 0)
            {
                wallFlatness.flatnessSides = FlatnessSides.LEFT1;
                return wallFlatness;
            }

            wallFlatness.flatnessSides = FlatnessSides.NONE;
            return wallFlatness;
        }

        internal static void Run(ref Family fem, (Wall wall, List<Solid> topSolidList, List<Solid> botSolidList) pairSolid,
            XYZ outerNormal, Correlation correlation, out List<FamilyInstance> fis, out List<FamilyInstance> fib)
        {
            Document doc = pairSolid.wall.Document;
            var iSolL = (ISolidLocation)new TopSolidLocation();
            var iSolL2 = (ISolidLocation)new BottomSolidLocation();
            // Exist, InsideExisting and Mixed fall to the default and throw an Exception with no
            // message.
            switch (correlation)
            {
                case Correlation.New:
                    // fem passes by reference into NewInstanceCreatorHightLevel, so any family it
                    // sets reaches the caller. fis and fib are filled before UpdateWallFlatness
                    // reads them.
                    GetNewSolidInHostWall(doc, pairSolid, outerNormal, out fis, out fib, ref fem);
                    UpdateWallFlatness(pairSolid, fis);
                    UpdateWallFlatness(pairSolid, fib);
                    break;
                default:
                    throw new Exception();
            }
        }

        private static void GetNewSolidInHostWall(
            Document doc,
            (Wall wall, List<Solid> topSolidList, List<Solid> botSolidList) pairSolid,
            XYZ outerNormal,
            out List<FamilyInstance> fis,
            out List<FamilyInstance> fib,
            ref Family fem)
        {
            NewInstanceCreatorHightLevel.Run(doc, pairSolid, outerNormal, ref fem, out fis, out fib);
        }
    }
}
