/*
 * Gathers the family instances recorded on a sequence of walls, redraws the old sequence into a
 * given instance, then deletes the recorded instances. It also tells whether two wall sequences
 * run in the same order. CopyOldSolidsIntoFi uses FillElementIds to read instance ids from each
 * wall's storage under the location's name and instance key, then passes them to the sequence
 * drawing code before the deletion.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using WalEditorAdvanced.Sequence;
using WalEditorAdvanced.StorageWork;

namespace WalEditorAdvanced.General
{
    static class MixedWall
    {
        internal static List<(Wall wall, List<Solid> lftSolids, List<Solid> rghtSolids)>
            CopyOldSolidsIntoFi
            (FamilyInstance fi, List<(Wall wall, List<Solid> lftSolids, List<Solid> rghtSolids)> seq,
            FamilyWork.ISolidLocation location)
        {
            // An empty sequence is returned unchanged and nothing is read, drawn or deleted.
            if (seq.Count >= 1)
            {
                List<ElementId> list = new List<ElementId>();
                FillElementIds(seq, list, location);
                Document doc = seq[0].wall.Document;

                // The instances are resolved here, before DrawOldSequences runs, and are deleted
                // only after it returns.
                List<FamilyInstance> flist = list.Select(doc.GetElement).Cast<FamilyInstance>().ToList();
                // Only the first sequence produced by GetWallSecuences is kept.
                seq = WalEditorAdvanced.Sequence.Sequences.GetWallSecuences(seq)[0];

                seq = Sequences.DrawOldSequences(seq, location, fi, doc, list);
                
                // The deletion runs in a transaction of its own, separate from the drawing step
                // above.
                Transaction t = new Transaction(doc, "BeforeFillFI");
                t.Start();
                doc.Delete(flist.Select(i => i.Id).ToList());
                t.Commit();
            }
            return seq;
        }
        public static bool
            isSameDirection(List<(Wall wall, List<Solid> LeftwallSolids, List<Solid> RightwallSolids)> newSequence,
            List<(Wall wall, List<Solid> lftSolids, List<Solid> rghtSolids)> oldSequence, ref List<Wall> oldWallSequence)
        {
            // Join keeps the order of newSequence, so this lists the walls present in both
            // sequences in the new order.
            oldWallSequence = newSequence.Join(oldSequence, i => i.wall.Id, s => s.wall.Id, (w, s) => s.wall).ToList();
            // With a single shared wall there is no order to compare, so the direction counts as
            // the same.
            if (oldWallSequence.Count() == 1)
                return true;
            Wall firstWall = oldWallSequence[0];
            Wall secondWall = oldWallSequence[1];
            int firstI = oldSequence.FindIndex(w => w.wall.Id == firstWall.Id);
            int secondI = oldSequence.FindIndex(w => w.wall.Id == secondWall.Id);
            // The first two shared walls keep their order in oldSequence, e.g. indexes 2 then 5,
            // means the same direction.
            if (secondI > firstI)
                return true;
            return false;
        }
        private static void FillElementIds(List<(Wall wall, List<Solid> lftSolids, List<Solid> rghtSolids)> seq, List<ElementId> list,
            FamilyWork.ISolidLocation x)
        {
            for (int i = 0; i < seq.Count; i++)
            {
                ElementStorage stg = new ElementStorage(seq[i].wall, x.Name);
                // Only entries that are non-blank and not Needs.None are kept, and Convert.ToInt64
                // needs the stored text to be a number.
                if (stg.VRead(x.InstanceId).Trim() != string.Empty &&
                    stg.VRead(x.InstanceId).Trim() != Needs.None)
                {
                    long id = Convert.ToInt64(stg.VRead(x.InstanceId));
                    list.Add(new ElementId(id));
                }
            }
        }
    }
}
