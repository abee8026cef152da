using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using WalEditorAdvancedData;

#if DEBUG

#endif

namespace WalEditorAdvanced.General
{
    internal static class GetGeometryUnionWallsAndPoints
    {
        public static void Run(List<Wall> sourceWalls, List<Wall> targetWalls, PairLftRght pr, FamilyInstance tfi)
        {
            if (targetWalls.Count == 0)
                return;
            var wallProfileCreator =
                new WallCastCreator.Common.WallProfileCreator(targetWalls, tfi.Id);
            var rp = new PairLftRght(wallProfileCreator.LeftTopProfile,
                wallProfileCreator.RightTopProfile,
                wallProfileCreator.LeftBottomProfile,
                wallProfileCreator.RightBottomProfile);
            var sttpd_ = GetSourceTargetTouchWallsPointsDivider(sourceWalls, targetWalls);
            UnionWallsAndPoints.Run(sourceWalls, pr, sttpd_, targetWalls, rp);
        }

        private static Fn.TouchPlaceValue GetSourceTargetTouchWallsPointsDivider(List<Wall> sw, List<Wall> tw)
        { 
            if (Fn.TouchPlace(tw.ZeroElem().ToiCurve(), sw.ZeroElem().ToiCurve(), noLog: false) !=
                Fn.TouchPlaceValue.NONE)
                return Fn.TouchPlaceValue.LastTop_ZeroTop;
            if (Fn.TouchPlace(tw.ZeroElem().ToiCurve(), sw.LastElem().ToiCurve(), noLog: false) !=
                Fn.TouchPlaceValue.NONE)
                return Fn.TouchPlaceValue.ZeroTop_LastTop;
            if (Fn.TouchPlace(tw.LastElem().ToiCurve(), sw.ZeroElem().ToiCurve(), noLog: false) !=
                Fn.TouchPlaceValue.NONE)
                return Fn.TouchPlaceValue.LastTop_LastTop;
            if (Fn.TouchPlace(tw.LastElem().ToiCurve(), sw.LastElem().ToiCurve(), noLog: false) !=
                Fn.TouchPlaceValue.NONE)
                return Fn.TouchPlaceValue.ZeroTop_ZeroTop;
            throw new Exception("error TouchPlaceValue not recognized, check lines");
        }
     
    }
}
