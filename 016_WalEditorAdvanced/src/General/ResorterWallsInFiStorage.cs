/*
 * Brings a wall sequence into line with the wall id lists stored on the family instances it refers
 * to. For each wall, the instance id stored under the location key is resolved. That instance's id
 * list has its Needs.None entries removed and is reordered when neighbouring ids do not touch, and
 * the result is saved back. If the reversed sequence appears in order inside the stored list, the
 * sequence is reversed. The static doc field must be set by Run before any helper is used.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using WalEditorAdvanced.FamilyWork;
using WalEditorAdvanced.StorageWork;
using WalEditorAdvancedCore;

namespace WalEditorAdvanced.General
{
    static class ResorterWallsInFiStorage
    {
        /// <summary>
        /// Shared by every helper. It is set at the start of each Run and holds the document of the
        /// first non-null wall.
        /// </summary>
        static Document doc;
        public static void Run(List<Wall> seq, ISolidLocation location)
        {
            doc = GetDoc(seq);
            if (doc == null) return;
            for (int i = 0; i < seq.Count; i++)
            {
                FamilyInstance fi = GetFamilyInstance(seq[i], location);
                if (fi == null) continue;

                ElementStorage stg;
                string ids = GetMixedGroupFromFiStorage(fi, out stg);
                // GetIds may rewrite ids and save a cleaned list to storage before it returns the
                // resolved ids.
                List<ElementId> oldSeq = GetIds(ref ids, stg);

                // The reordering happens inside oldSeq itself. It is saved only when a gap between
                // neighbours was found.
                if (IsHaveNotRealWalls(oldSeq))
                    SetMixedGroupIntoFiStorage(stg, oldSeq);
                
                List<ElementId> newSeq = new List<ElementId>();
                seq.ForEach(w => newSeq.Add(w.Id));
                newSeq.Reverse();

                // The reversal changes seq inside the loop, so later walls are compared against
                // the order already flipped.
                if (SequenceEquals(oldSeq, newSeq))
                    seq.Reverse();
            }


        }
        static void SetMixedGroupIntoFiStorage(ElementStorage stg, List<ElementId> ids)
        {
            IList<ElementId> ilist = ids;
            stg.Save(SFN.FI.wallIds, ilist);
        }

        private static List<ElementId> GetIds(ref string ids, ElementStorage stg)
        {
            List<ElementId> oldSeq = new List<ElementId>();
            // Needs.None entries are removed from the comma-separated text, and the cleaned list
            // is saved before the ids are resolved.
            if (ids.Contains(Needs.None))
            {
                List<string> split = Fn.ToListOfString(ids, ',');
                split = split.Where(i => i != Needs.None).ToList();
                ids = Fn.ToStringValues(split);

                IList<ElementId> ilist = Fn.ToIds(Fn.ToElements(Fn.ToListOfString(ids, ','), doc));
                stg.Save(SFN.FI.wallIds, ilist);
            }
            oldSeq = Fn.ToIds(Fn.ToElements(Fn.ToListOfString(ids, ','), doc));
            return oldSeq;
        }

        private static string GetMixedGroupFromFiStorage(FamilyInstance fi, out ElementStorage stg)
        {
            stg = new ElementStorage(fi);
            return stg.VRead(SFN.FI.wallIds);
        }

        private static FamilyInstance GetFamilyInstance(Wall wall, ISolidLocation location)
        {
            ElementStorage wStg = new ElementStorage(wall);
            string idFi = wStg.VRead(location.InstanceId).Trim();
            // No stored instance, either blank or Needs.None, makes Run skip this wall.
            if (idFi == Needs.None || idFi == string.Empty) return null;

            return Fn.ToFamilyInstance(Fn.ToElement(Extensions.StringToElementId(idFi), doc));
        }

        private static Document GetDoc(List<Wall> seq)
        {
            Document res = null;
            for (int i = 0; i < seq.Count; i++)
            {
                if (seq[i] != null)
                {
                    res = seq[i].Document;
                    return res;
                }
            }
            return res;
        }
        /// <summary>
        /// Returns true when newSeq appears in order within oldSeq, not necessarily contiguously.
        /// For example, old [A,B,C,D] and new [B,C] match at B then C. An empty newSeq always
        /// matches.
        /// </summary>
        private static bool SequenceEquals(List<ElementId> oldSeq, List<ElementId> newSeq)
        {
            int i = 0;
            for (int j = 0; j < oldSeq.Count && i < newSeq.Count; j++)
                if (oldSeq[j].Equals(newSeq[i])) 
                    i++;
            return i == newSeq.Count;
        }
        /// <summary>
        /// Rebuilds the list as a chain when an adjacent pair does not touch. It starts from the
        /// end of that pair with fewer touching walls, then keeps taking the first remaining wall
        /// that touches the tail, otherwise one that touches the head, otherwise the first
        /// remaining wall. For example, [A,C,B] where B touches A and C starts from C (a tie picks
        /// i+1) and becomes [C,B,A].
        /// </summary>
        static bool IsHaveNotRealWalls(List<ElementId> sequence)
        {
            int t;
            if (!IsContainListUnion(out t, sequence)) return false;

            List<ElementId> newSeq = new List<ElementId> { sequence[t] };
            sequence.RemoveAt(t);
            while (sequence.Count > 0)
            {
                int i = GetNeibour(sequence, Fn.ToWall(Fn.ToElement(newSeq.LastElem(), doc)));
                if (i >= 0)
                    newSeq.Add(sequence[i]);
                else
                {
                    i = GetNeibour(sequence, Fn.ToWall(Fn.ToElement(newSeq[0], doc)));
                    if (i >= 0)
                        newSeq.Insert(0, sequence[i]);
                    else
                    {
                        i = 0;
                        newSeq.Add(sequence[i]);
                    }
                }
                sequence.RemoveAt(i);
            }
            // The list was emptied by the loop above, so it now holds only the new order.
            sequence.AddRange(newSeq);
            return true;
        }
        static int GetNeibour(List<ElementId> ids, Wall pivot)
        {
            iCurve pivotCurve = Fn.ToiCurve(pivot);
            for (int i = 0; i < ids.Count; i++)
            {
                iCurve iter = Fn.ToiCurve(Fn.ToWall(Fn.ToElement(ids[i], doc)));
                if (Fn.TouchPlace(pivotCurve, iter, 3, false) != Fn.TouchPlaceValue.NotTouch)
                    return i;
            }
            // Returns -1 when no remaining wall touches the given wall.
            return -1;
        }
        static bool IsContainListUnion(out int sequenceIndex, List<ElementId> sequence)
        {
            // Only the first non-touching neighbour pair is reported. A list of fewer than two ids
            // reports none.
            for (int i = 0; i < sequence.Count - 1; i++)
            {
                iCurve firstiC = Fn.ToiCurve(Fn.ToWall(Fn.ToElement((sequence[i]), doc)));
                iCurve secondiC = Fn.ToiCurve(Fn.ToWall(Fn.ToElement((sequence[i + 1]), doc)));
                if (Fn.TouchPlace(firstiC, secondiC, 3, false) == Fn.TouchPlaceValue.NotTouch)
                {
                    int choseFirstindex = GetCount(sequence, sequence[i]);
                    int choseSecondindex = GetCount(sequence, sequence[i + 1]);
                    if (choseFirstindex < choseSecondindex)
                    {
                        sequenceIndex = i;
                        return true;
                    }
                    else
                    {
                        sequenceIndex = i + 1;
                        return true;
                    }
                }
            }
            sequenceIndex = -1;
            return false;
        }

        static int GetCount(List<ElementId> ids, ElementId pivot)
        {
            int res = 0;
            iCurve pivotCurve = Fn.ToiCurve(Fn.ToWall(Fn.ToElement(pivot, doc)));
            for (int i = 0; i < ids.Count; i++)
            {
                // The pivot itself is skipped, so the count covers only the other walls in the
                // list that it touches.
                if (ids[i] == pivot) continue;
                iCurve iter = Fn.ToiCurve(Fn.ToWall(Fn.ToElement(ids[i], doc)));
                if (Fn.TouchPlace(pivotCurve, iter, 3, false) != Fn.TouchPlaceValue.NotTouch)
                    res++;
            }
            return res;
        }
    }
}
