/*
 * Groups joined curve elements and chains curves into CurveLoops, working through static fields
 * shared by all calls. Curves flood-fills the set of curve elements joined to a start element.
 * curveLoopsList and Lines repeat this over a list of ids or model lines, taking out each group
 * found and recursing on the rest. cLoop and convertCurveArray instead chain plain curves by
 * matching endpoints, reversing them where needed. Each entry point that fills a shared field
 * resets it, so the next call replaces earlier results.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace CreateFilledRegionFromSurface_2018
{
    public class GetJoin
    {
        public static IList<CurveElement> joinedCurves;
        public static List<IList<ModelLine>> modelCurves;
        public static IList<ModelLine> mCurves;
        public static string joinedCurvesAsString = string.Empty;
        public static string modelCurvesAsString = string.Empty;
        public static CurveLoop curveLoop = new CurveLoop();
        public static List<CurveLoop> curveLoops = new List<CurveLoop>();

        /// <summary>
        /// Integer ids already visited in the current flood fill. A failed Add stops joiner from
        /// revisiting an element, so a closed ring ends.
        /// </summary>
        public static ISet<int> intIds;

        public static List<CurveLoop> curveLoopsList(Document document, List<ElementId> curveIds)
        {
            if (curveIds.Count > 0)
            {
                IList<CurveElement> curvess = Curves(document, curveIds.First());
                // curveLoops is refilled by the innermost call, so only this call's loops are
                // returned.
                var loop = curLoop(document, curvess);
                foreach (CurveElement curve in curvess)
                {
                    // Removes the whole group from the caller's list, so after the top call
                    // curveIds is empty.
                    curveIds.Remove(curve.Id);
                }
                // curvess is the shared joinedCurves list, so this clears that field too.
                curvess.Clear();
                // Example: ids of two separate rectangles R1 and R2, with R1's id first. The first
                // call builds R1's loop and removes its ids. The nested call builds R2's loop,
                // finds no ids left, clears curveLoops and inserts R2's loop. Back here R1's loop
                // goes to the front, giving [R1, R2].
                if (curveIds.Count != 0)
                {
                    curveLoopsList(document, curveIds);
                }
                else
                {
                    curveLoops.Clear();
                }
                curveLoops.Insert(0, loop);
            }
            else
            {
                curveLoops.Clear();
                return curveLoops;
            }
            return curveLoops;
        }

        /// <summary>
        /// Walks from the first element to the element adjoined at its end 1, taking the first such
        /// neighbour each time, for count - 1 steps; for a ring of four lines this visits each line
        /// once in order around the ring. The loop is made of the elements' geometry curves in walk
        /// order.
        /// </summary>
        public static CurveLoop curLoop(Document document, IList<CurveElement> joinedCurves)
        {
            var cLoop = new CurveLoop();
            var elems = new List<CurveElement>();
            elems.Add(joinedCurves.First());
            for (var i = 1; i < joinedCurves.Count; i++)
            {
                elems.Add(document.GetElement(elems.Last().GetAdjoinedCurveElements(1).First()) as CurveElement);
            }
            foreach (var elem in elems)
            {
                cLoop.Append(elem.GeometryCurve);
            }
            return cLoop;
        }

        /// <summary>
        /// Starts a new flood fill from curveId. The start id is marked visited first so joiner
        /// does not come back to it, and the result is the new shared joinedCurves list in visit
        /// order.
        /// </summary>
        public static IList<CurveElement> Curves(Document doc, ElementId curveId)
        {
            joinedCurves = new List<CurveElement>();
            intIds = new HashSet<int>();
            intIds.Add(curveId.IntegerValue);
            joiner(doc, curveId);
            return joinedCurves;
        }

        public static List<IList<ModelLine>> Lines(Document doc, List<ModelLine> lines)
        {
            modelCurves = new List<IList<ModelLine>>();
            curBlock(doc, lines);
            return modelCurves;
        }

        public static void joiner(Document doc, ElementId curveId)
        {

            // Appends to a running text record that is not reset here; the @ string holds a
            // literal backslash followed by n, not a line break.
            joinedCurvesAsString += @"\n" + curveId.ToString();

            var curve = doc.GetElement(curveId) as CurveElement;
            joinedCurves.Add(curve);

            // Follows the joins at both ends, recursing depth first into each neighbour not yet
            // visited.
            for (var i = 0; i <= 1; i++)
            {
                foreach (var adjId in curve.GetAdjoinedCurveElements(i))
                {
                    if (intIds.Add(adjId.IntegerValue))
                    {
                        joiner(doc, adjId);
                    }
                }
            }
        }

        /// <summary>
        /// Splits the lines into groups of joined lines. Each round flood-fills from the first
        /// remaining line, moves the lines that belong to that group into newLines, adds the group
        /// to modelCurves, and recurses while lines remain. The first line is always in its own
        /// fill, so each round removes at least one line, and the caller's list ends up empty.
        /// </summary>
        public static void curBlock(Document doc, List<ModelLine> lines)
        {
            var newLines = new List<ModelLine>();
            var curvess = Curves(doc, lines.First().Id);
            for (int i = 0; i < lines.Count; i++)
            {
                for (int j = 0; j < curvess.Count; j++)
                {
                    if (lines[i].Id == curvess[j].Id)
                    {
                        newLines.Add(lines[i]);
                        lines.Remove(lines[i]);
                        // Stepping i back after the removal keeps the line that moved into slot i
                        // from being skipped.
                        i--;
                        break;
                    }
                }
            }
            modelCurves.Add(newLines);
            if (lines.Count > 0)
            {
                curBlock(doc, lines);
            }
        }

        /// <summary>
        /// Builds a new loop in the shared static curveLoop on each call.
        /// </summary>
        public static CurveLoop cLoop(Document doc, CurveArray curveArray)
        {
            IList<Curve> curveL = new List<Curve>();
            curveLoop = new CurveLoop();
            foreach (var curve in curveArray)
                curveL.Add(curve as Curve);
            // The first curve seeds the loop, and convertCurveArray chains the rest onto its end.
            curveLoop.Append(curveL.First());
            curveL.Remove(curveL.First());

            convertCurveArray(doc, curveL);
            return curveLoop;
        }

        public static void convertCurveArray(Document doc, IList<Curve> curves)
        {
            int countBefore = curves.Count;
            for (int i = 0; i < curves.Count; i++)
            {
                // A curve whose two ends both coincide with those of the loop's last curve, in
                // either order, duplicates it and is dropped without being added.
                if ((curveLoop.Last().GetEndPoint(0).IsAlmostEqualTo(curves[i].GetEndPoint(0)) ||
                     curveLoop.Last().GetEndPoint(0).IsAlmostEqualTo(curves[i].GetEndPoint(1))) &&
                    (curveLoop.Last().GetEndPoint(1).IsAlmostEqualTo(curves[i].GetEndPoint(0)) ||
                     curveLoop.Last().GetEndPoint(1).IsAlmostEqualTo(curves[i].GetEndPoint(1))))
                {
                    curves.Remove(curves[i]);
                    continue;
                }

                // Example: the loop ends with (0,0,0)-(1,0,0). A curve (1,0,0)-(1,1,0) is appended
                // as it is, while (1,1,0)-(1,0,0) meets the loop at its own end and is appended
                // reversed as (1,0,0)-(1,1,0).
                if (curveLoop.Last().GetEndPoint(1).IsAlmostEqualTo(curves[i].GetEndPoint(0)))
                {
                    var addCurve = curves[i];
                    curveLoop.Append(addCurve);
                    // After a removal, the next curve moves into slot i and the loop's i++ passes
                    // over it; such curves are reached on the next recursive pass.
                    curves.Remove(curves[i]);
                    continue;
                }
                if (curveLoop.Last().GetEndPoint(1).IsAlmostEqualTo(curves[i].GetEndPoint(1)))
                {
                    var addCurve = curves[i].CreateReversed();
                    curveLoop.Append(addCurve);
                    curves.Remove(curves[i]);
                }
            }
            // Recurses while curves are still being placed. Curves that never connect are left
            // out of the loop.
            if (curves.Count > 0 && curves.Count < countBefore)
                convertCurveArray(doc, curves);
        }
    }
}
