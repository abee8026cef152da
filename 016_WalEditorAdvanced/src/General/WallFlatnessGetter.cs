/*
 * Classifies the point pair of each wall as flat on top, bottom, both or another state, stores
 * that state with its wall, and clears the points on the flat sides in place.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using WalEditorAdvanced.PointsWork;
using WalEditorAdvancedData;

namespace WalEditorAdvanced.General
{
    // Получить список плоскостей стен
    class WallFlatnessGetter
    {
        public WallFlatnessGetter()
        {

        }

        /// <summary>
        /// walls and pairList are matched by index, so walls needs at least as many entries as
        /// pairList. The pairs are changed in place as well as being classified.
        /// </summary>
        internal static List<WallFlatness> GetFlatnessAndDeleteFlatPoints(
            List<Wall> walls, List<PairLftRght> pairList)
        {
            List<WallFlatness> wallFlatnesses = new List<WallFlatness>();

            for (int i = 0; i < pairList.Count; i++)
            {
                FlatnessSides flatnessSides = GetFlatness(pairList[i]);

                // The state is recorded before the points are cleared, so clearing does not affect
                // the stored result.
                WallFlatness wallFlatness = GetWallFlatness(walls[i], flatnessSides);

                wallFlatnesses.Add(wallFlatness);
                
                // Any state other than these three leaves the points unchanged.
                if (flatnessSides == FlatnessSides.Both) pairList[i].ClearBothPoints();

                if (flatnessSides == FlatnessSides.Top) pairList[i].ClearTopPoints();

                if (flatnessSides == FlatnessSides.Bottom) pairList[i].ClearBottomPoints();
            }

            return wallFlatnesses;
        }

        private static WallFlatness GetWallFlatness(Wall wall, FlatnessSides flatnessSides)
        {
            return new WallFlatness { wall = wall , flatnessSides = flatnessSides};
        }

        /// <summary>
        /// Wraps the single pair in a one-element list, because WallFlatStateGetter works on lists.
        /// </summary>
        public static FlatnessSides GetFlatness(PairLftRght pairLftRght)
        {
            return WallFlatStateGetter.Run(new List<PairLftRght> { pairLftRght });
        }
    }
}
