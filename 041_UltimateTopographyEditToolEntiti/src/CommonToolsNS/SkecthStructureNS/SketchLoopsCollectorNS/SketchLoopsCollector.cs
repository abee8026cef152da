/*
 * Groups sketch curves into loops by connectivity. Collect takes the first remaining curve,
 * gathers every curve reachable through GetConnectedIds, wraps that group in a SketchLoop, and
 * removes the group from the pool until no curves remain. Only loops whose IsValid returns true
 * are returned.
 */
using System;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchLoopsCollectorNS
{
    internal class SketchLoopsCollector : ISketchLoopsCollector
    {
        /// <summary>
        /// Set by Initialise at the start of each Collect call and passed to every SketchLoop it
        /// builds.
        /// </summary>
        private Document _doc;
        public IList<SketchLoop> Collect(Document doc, IList<SketchCurve> sketchCurves)
        {
            Initialise(doc);

            List<SketchCurve> list = sketchCurves.ToList();
            List<SketchLoop> result = new();

            while (list.Any())
            {
                var sketchCurve = list.FirstOrDefault();
                var connected = CollectConnected(sketchCurve, list);
                result.Add(new SketchLoop(_doc, connected));
                // Each group includes at least its seed curve, so every pass shrinks the list and
                // the loop ends.
                list = list.Except(connected).ToList();
            }

            return result.Where(x => x.IsValid()).ToList();
        }

        /// <summary>
        /// Depth-first walk. Connected ids with no matching curve in the list are dropped, and the
        /// set stops a curve from being pushed twice when curves close into a cycle.
        /// </summary>
        private IList<SketchCurve> CollectConnected(SketchCurve sketchCurve, List<SketchCurve> list)
        {
            Stack<SketchCurve> stack = new Stack<SketchCurve>();
            List<SketchCurve> result = new List<SketchCurve>();
            HashSet<SketchCurve> set = new HashSet<SketchCurve>() { sketchCurve };
            stack.Push(sketchCurve);

            while (stack.Any())
            {
                var el = stack.Pop();
                result.Add(el);

                var connectedToEl = el.GetConnectedIds()
                    .Select(s => list.FirstOrDefault(x => x.Id.Equals(s)))
                    .Where(x => x != null && !set.Contains(x))
                    .ToList();

                foreach (var connected in connectedToEl)
                {
                    stack.Push(connected);
                    set.Add(connected);
                }
            }

            return result;
        }

        private void Initialise(Document doc)
        {
            _doc = doc;
        }
    }
}
