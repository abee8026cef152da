/*
 * Splits sketch curves into groups joined through their connected ids, turns each group into a
 * SketchLoop, and returns only the loops that pass IsValid. Collect takes the first remaining
 * curve, lets CollectConnected gather every curve reachable from it, then removes that group and
 * repeats until no curves are left.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchLoopsCollectorNS;
internal class SketchLoopsCollector : ISketchLoopsCollector
{
    Document _doc;
    public IList<SketchLoop> Collect(Document doc, IList<SketchCurve> sketchCurves)
    {
        Initialise(doc);
        var list = sketchCurves.ToList();
        var result = new List<SketchLoop>();
        while (list.Any())
        {
            var sketchCurve = list.FirstOrDefault();
            var connected = CollectConnected(sketchCurve, list);
            result.Add(new SketchLoop(_doc, connected));
            // The group always holds its starting curve, so each pass shrinks the list and the
            // loop ends.
            list = list.Except(connected).ToList();
        }
        // Groups are built first and filtered afterwards, so curves from an invalid group are not
        // reused elsewhere.
        return result.Where(x => x.IsValid()).ToList();
    }

    /// <summary>
    /// Depth-first search over connected ids, limited to curves still in the list.
    /// </summary>
    private IList<SketchCurve> CollectConnected(SketchCurve sketchCurve, List<SketchCurve> list)
    {
        var stack = new Stack<SketchCurve>();
        stack.Push(sketchCurve);
        var set = new HashSet<SketchCurve>() { sketchCurve };
        var resultList = new List<SketchCurve>();
        while (stack.Any())
        {
            var curve = stack.Pop();
            resultList.Add(curve);
            var ids = curve.GetConnectedIds();
            // Ids with no matching curve in the list are dropped, and the set stops a curve from
            // being pushed twice, so cycles of connected curves still terminate.
            var connectedCruves = ids.Select(s => list.FirstOrDefault(x => x.Id.Equals(s))).Where(x => x != null && !set.Contains(x)).ToList();
            foreach (var con in connectedCruves)
            {
                stack.Push(con);
                set.Add(con);
            }
        }
        return resultList;
    }

    private void Initialise(Document doc)
    {
        _doc = doc;
    }
}
