/*
 * Collects the curve elements connected to a start curve through their end joins, and sorts model
 * lines into connected groups. Curves resets the shared result list and visited-id set, then
 * joiner walks depth-first over the adjoined elements of each curve, so every reachable curve is
 * listed once, with the start curve first. curBlock uses that walk to split off one connected
 * group at a time from the given lines.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace CreateFilledRegionFromSurface_2019.Command
{
    public class GetJoin
    {
        public static IList<CurveElement> joinedCurves;
        public static List<IList<ModelLine>> modelCurves;
        public static IList<ModelLine> mCurves;
        public static ISet<long>               intIds;

        public static IList<CurveElement> Curves(Document doc, ElementId curveId)
        {
            joinedCurves = new List<CurveElement>();
            intIds       = new HashSet<long>();
            intIds.Add(curveId.IntegerValue);
            joiner(doc, curveId);
            return joinedCurves;
        }

        public static CurveLoop curveLoop = new CurveLoop();

        public static List<CurveLoop> curveLoops = new List<CurveLoop>();

        public static void joiner(Document doc, ElementId curveId)
        {
            CurveElement element = doc.GetElement(curveId) as CurveElement;
            joinedCurves.Add(element);
            // Index 0 and 1 are the curve's two ends, so joins at both ends are followed.
            for (int i = 0; i <= 1; i++)
            {
                foreach (ElementId id in element.GetAdjoinedCurveElements(i))
                {
                    //Add returns true if it was not already present in the set,
                    //But false if it was already present. So to prevent being
                    //trapped in a loop, only make a recursive call if Add returns true
                    if (intIds.Add(id.IntegerValue))
                    {
                        joiner(doc, id);
                    }
                }
            }
        }

        /// <summary>
        /// Empties the caller's list. modelCurves must already be assigned, since groups are only
        /// appended to it. The first line is always in its own walk, so each call removes at least
        /// one line and the recursion ends.
        /// </summary>
        public static void curBlock(Document doc, List<ModelLine> lines)
        {
            List<ModelLine> mCurves = new List<ModelLine>();
            var             elem    = Curves(doc, (lines.First() as ModelLine).Id);
            for (int i = 0; i < lines.Count; i++)
            {
                for (int j = 0; j < elem.Count; j++)
                {
                    if (lines[i].Id == elem[j].Id)
                    {
                        mCurves.Add(lines[i]);
                        lines.Remove(lines[i]);
                        i--;
                        break;
                    }
                }
            }
            modelCurves.Add(mCurves);
            if (lines.Count > 0) curBlock(doc, lines);
        }
    }
}
