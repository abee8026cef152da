/*
 * Clears the top or bottom point lists of every pair according to the flatness of the whole group.
 * Flat keeps everything. FlatByLeft drops top points and FlatByRight drops bottom points. NotFlat
 * drops both. For the two one-sided cases, a second pass also empties each pair that
 * WallFlatStateGetter then reports as NotFlat.
 */
using System.Collections.Generic;
using WalEditorAdvanced.PointsWork;
using WalEditorAdvancedData;

namespace WalEditorAdvanced.General
{
    static class RemoverPointsByFlatSide
    {
        internal static void Run(FlatnessSides flatSide, List<PairLftRght> list)
        {
            if (flatSide == FlatnessSides.Flat) return;

            for (int i = 0; i < list.Count; i++)
            {
                switch (flatSide)
                {
                    case FlatnessSides.FlatByLeft:
                        RemoveAllTopSidePts(list[i]);
                        break;

                    case FlatnessSides.FlatByRight:
                        RemoveAllBotSidePts(list[i]);
                        break;

                    case FlatnessSides.NotFlat:
                        RemoveAllTopSidePts(list[i]);
                        RemoveAllBotSidePts(list[i]);
                        break;

                    // Any other FlatnessSides value throws.
                    default:
                        throw new System.Exception();
                }
            }

            if (flatSide == FlatnessSides.FlatByLeft || flatSide == FlatnessSides.FlatByRight)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    // This check runs after the first loop, so each pair is judged with one side
                    // already removed.
                    if (
                        WallFlatStateGetter.Run(list[i]) ==
                        FlatnessSides.NotFlat
                        )
                    {
                        RemoveAllBotSidePts(list[i]);
                        RemoveAllTopSidePts(list[i]);
                    }
                }
            }
        }

        static void RemoveAllTopSidePts(PairLftRght p)
        {
            p.lftTop.Clear();
            p.rghtTop.Clear();
        }

        private static void RemoveAllBotSidePts(PairLftRght p)
        {
            p.lftBot.Clear();
            p.rghtBot.Clear();
        }
    }
}
