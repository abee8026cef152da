/*
 * Builds a containment tree of loops one layer at a time. Each pass takes the loops that no other
 * remaining loop contains, removes them from the list, and attaches each one to a loop of the
 * previous layer that contains it. Loops in the first layer have no previous layer, so they get no
 * OuterLoop.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchLoopsNestedManagerNS
{
    internal class SketchLoopsNestedManager : ISketchLoopsNestedManager
    {
        public void CreateNestedStructure(IList<SketchLoop> sketchLoops)
        {
            List<SketchLoop> list = sketchLoops.ToList();

            IList<SketchLoop> previousLoops = new List<SketchLoop>();
            while (list.Any())
            {
                var topLevelLoops = GetTopLevelLoops(list);
                list = list.Except(topLevelLoops).ToList();
                SetNesting(previousLoops, topLevelLoops);

                // The full layer is kept here, because SetNesting only narrows its own local copy
                // of topLevelLoops.
                previousLoops = topLevelLoops;
            }
        }

        private IList<SketchLoop> GetTopLevelLoops(List<SketchLoop> list)
        {
            return list
                .Where(x => DoesntLieInsideOthers(x, list))
                .ToList();
        }

        private bool DoesntLieInsideOthers(SketchLoop sketchLoop, List<SketchLoop> list)
        {
            return list
                .Where(x => x != sketchLoop)
                .ToList()
                .All(x => !x.Contains(sketchLoop));
        }

        private void SetNesting(IList<SketchLoop> previousLoops, IList<SketchLoop> topLevelLoops)
        {
            foreach (var previousLoop in previousLoops)
            {
                var childLoops = topLevelLoops
                    .Where(x => previousLoop.Contains(x))
                    .ToList();

                // Assigned children are removed, so a loop contained by several previous loops
                // takes only the first one as its OuterLoop.
                topLevelLoops = topLevelLoops
                    .Except(childLoops)
                    .ToList();

                foreach (var childLoop in childLoops)
                    childLoop.OuterLoop = previousLoop;
                previousLoop.AddToNested(childLoops);
            }
        }
    }
}
