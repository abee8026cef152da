/*
 * For a set of mixed walls, finds every family instance those walls refer to. For each instance it
 * reads the instance's own stored wall id list. Ids in that list that are not among the given
 * walls are turned into walls and sent with the given walls, the pair and the instance to
 * GetGeometryUnionWallsAndPoints. Instances whose stored walls all belong to the given set are
 * skipped.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using WalEditorAdvanced.FamilyWork;
using WalEditorAdvanced.StorageWork;
using WalEditorAdvancedCore;
using WalEditorAdvancedData;

namespace WalEditorAdvanced.General.PointsAnalyserNS
{
    partial class PointsAnalyzerMixed
    {
        public PointsAnalyzerMixed()
        {
        }

        public static void Run(List<Wall> walls, PairLftRght mixie, ref List<PairLftRghtAndWall> list)
        {
            // An empty wall list returns at once, before its first element is used for the
            // document.
            if (walls.Count == 0) return;
            Document doc = walls.ZeroElem().Document;
            List<FamilyInstance> fis = GetFamilyInstances(walls);
            for (int i = 0; i < fis.Count; i++)
            {
                List<ElementId> wIds = GetWallIdsFromFi(fis[i]);
                // The id list of the given walls does not depend on the loop variable, so it is
                // the same on every pass.
                List<ElementId> mixedIds = walls.ToIds();
                List<ElementId> intersecct = GetIntersect(wIds, mixedIds);
                // Both filters keep the order of wIds, so wMixIds lists the outside walls in their
                // stored order.
                IList<ElementId> wMixIds = GetNotEquals(wIds, intersecct);
                if (wMixIds.Count != 0)
                {
                    List<Wall> fiWalls = wMixIds.ToList().ToElements(doc).ToWalls();
                    GetGeometryUnionWallsAndPoints.Run(walls, fiWalls, mixie, fis[i]);
                }
            }
        }

        /// <summary>
        /// Splits list around the block where intersecct sits, assuming that block is contiguous
        /// and starts at intersecct[0]. For example, list [a,b,c,d,e] with intersecct [c,d] gives
        /// indexFirst 2, left [a,b] and right [e]. If the first id is absent, both outputs are
        /// null. intersecct must have at least one element.
        /// </summary>
        private static void ResortWallsByStartPt(List<ElementId> list, IList<ElementId> intersecct, out List<ElementId> left, out List<ElementId> right)
        {
            int indexFirst = list.IndexOf(intersecct[0]);
            if (indexFirst < 0)
            {
                left = null;
                right = null;
                return;
            }

            left = list.GetRange(0, indexFirst);
            right = list.GetRange(indexFirst + intersecct.Count, list.Count - indexFirst - intersecct.Count);
        }

        private static List<FamilyInstance> GetFamilyInstances(List<Wall> walls)
        {
            if (walls.Count == 0) return new List<FamilyInstance>();
            Document doc = walls.ZeroElem().Document;

            // Fixtures are deduplicated by element id, so each instance is treated once.
            List<FamilyInstance> fis = walls.Where(w => w != null).Select(w => GetFiIds(w))
                .SelectMany(ids => ids.Select(GetFamilyInstanceById)).ToList()
                .Where(i => i != null).GroupBy(i => i.Id).Select(g => g.First()).ToList();
            return fis;
            FamilyInstance GetFamilyInstanceById(ElementId id) => doc.GetFamilyInstanceById(id);
        }

        private static List<ElementId> GetWallIdsFromFi(FamilyInstance fi)
        {
            // The stored value is a comma-separated id string, which is split and converted one id
            // at a time.
            return new ElementStorage(fi).VRead(SFN.FI.wallIds).ToListOfString(',').Select(Extensions.StringToElementId).ToList();
        }

        private static List<ElementId> GetIntersect(List<ElementId> wIds, List<ElementId> mixedIds)
        {
            List<ElementId> res = new List<ElementId>();
            foreach (var item in wIds)
                if (mixedIds.Contains(item)) res.Add(item);
            return res;
        }
        private static List<ElementId> GetNotEquals(List<ElementId> wIds, List<ElementId> mixedIds)
        {
            List<ElementId> res = new List<ElementId>();
            foreach (var item in wIds)
                if (!mixedIds.Contains(item)) res.Add(item);
            return res;
        }

    }
}
