/*
 * Merges consecutive wall point pairs whose top or bottom edges continue each other, so that a run
 * of flat walls becomes one polyline per side. The top side is processed first, then the bottom.
 * The flatness list must line up index by index with the pair sequence.
 */
using System.Collections.Generic;
using WalEditorAdvanced.Enums;
using WalEditorAdvanced.PointsWork;
using WalEditorAdvancedData;

namespace WalEditorAdvanced.General
{
    static class PairsCombainer
    {
        public static void Run(List<PairLftRght> sequence, List<WallFlatness> list)
        {
            RunOneSide(sequence, TopBottom.Top, list);
            RunOneSide(sequence, TopBottom.Bottom, list);
        }
        public static void RunOneSide(List<PairLftRght> sequence, TopBottom side, List<WallFlatness> list)
        {
            // Walking backwards lets a chain collapse: pair 3 folds into 2, then the grown pair 2
            // folds into 1, and so on down to pair 0.
            for (int i = sequence.Count - 1; i >= 1; i--)
            {
                if (side == TopBottom.Top)
                {
                    // The Top and Bottom branches make the same test. IsTopButFlat and IsSameEdge
                    // pick the lists and flatness values that belong to each side.
                    if (IsTopButFlat(list, i, side) && IsTopButFlat(list, i - 1, side) &&
                        IsSameEdge(sequence[i - 1], sequence[i], side))
                        Combain(sequence, i, side);
                }
                if (side == TopBottom.Bottom)
                {
                    if (IsTopButFlat(list, i, side) && IsTopButFlat(list, i - 1, side) &&
                        IsSameEdge(sequence[i - 1], sequence[i], side))
                        Combain(sequence, i, side);
                }
            }
        }
        static bool IsTopButFlat(List<WallFlatness> list, int i, TopBottom side)
        {
            // On top, Flat or FlatByRight counts as flat. On bottom, Flat or FlatByLeft does.
            if (side == TopBottom.Top)
                return list[i].flatnessSides == FlatnessSides.Flat |
                    list[i].flatnessSides == FlatnessSides.FlatByRight;
            else
                return list[i].flatnessSides == FlatnessSides.Flat |
                    list[i].flatnessSides == FlatnessSides.FlatByLeft;

        }
        static void Combain(List<PairLftRght> sequence, int i, TopBottom side)
        {
            if (side == TopBottom.Top)
            {
                // Index 0 of the later pair is skipped because it is the shared point. For
                // example, points (5,0,0),(8,0,0) appended to a list ending at (5,0,0) add only
                // (8,0,0).
                sequence[i - 1].lftTop.AddRange(sequence[i].lftTop.GetRange(1, sequence[i].lftTop.Count - 1));
                sequence[i - 1].rghtTop.AddRange(sequence[i].rghtTop.GetRange(1, sequence[i].rghtTop.Count - 1));
                // Pair i keeps its object but its lists for this side are left empty.
                sequence[i].lftTop.Clear();
                sequence[i].rghtTop.Clear();
            }
            else
            {
                sequence[i - 1].lftBot.AddRange(sequence[i].lftBot.GetRange(1, sequence[i].lftBot.Count - 1));
                sequence[i - 1].rghtBot.AddRange(sequence[i].rghtBot.GetRange(1, sequence[i].rghtBot.Count - 1));
                sequence[i].lftBot.Clear();
                sequence[i].rghtBot.Clear();
            }
        }
        static bool IsSameEdge(PairLftRght firstWall, PairLftRght secondWall, TopBottom side)
        {
            const double distance = 0.00000001;
            List<Autodesk.Revit.DB.XYZ> first;
            List<Autodesk.Revit.DB.XYZ> second;
            if (side == TopBottom.Top)
            {
                first = firstWall.lftTop;
                second = secondWall.lftTop;
            }
            else
            {
                first = firstWall.lftBot;
                second = secondWall.lftBot;
            }

            // Only the left-hand list is compared: the last point of the earlier wall must lie
            // within 1e-8 of the first point of the later wall.
            if (first.LastElem().DistanceTo(second.ZeroElem()) < distance)
                return true;

            return false;
        }
    }
}
