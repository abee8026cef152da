/*
 * Arranges loops into a containment tree by peeling layers from the outside in. Each pass takes
 * the loops no other remaining loop contains, attaches each to a loop of the previous layer that
 * contains it, then removes that layer. For example, A holding B holding C gives layers A, B and
 * C, with C nested in B and B nested in A.
 */
using System.Collections.Generic;
using System.Linq;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchLoopsNestedManagerNS;
internal class SketchLoopsNestedManager : ISketchLoopsNestedManager
{
    public void CreateNestedStructure(IList<SketchLoop> sketchLoops)
    {
        List<SketchLoop> list = sketchLoops.ToList();
        IList<SketchLoop> previousLoops = new List<SketchLoop>();
        while (list.Any())
        {
            IList<SketchLoop> topLevelLoops = GetTopLevelLoops(list);
            SetNesting(previousLoops, topLevelLoops);
            list = list.Except(topLevelLoops).ToList();
            previousLoops = topLevelLoops;
        }
    }

    private IList<SketchLoop> GetTopLevelLoops(List<SketchLoop> list) => list.Where(x => DoesntLieInsideOthers(x, list)).ToList();

    /// <summary>
    /// Comparison is by reference, so a loop never counts as lying inside itself.
    /// </summary>
    private bool DoesntLieInsideOthers(SketchLoop sketchLoop, List<SketchLoop> list) => list.Where(x => x != sketchLoop).All(x => !x.Contains(sketchLoop));

    private void SetNesting(IList<SketchLoop> previousLoops, IList<SketchLoop> topLevelLoops)
    {
        foreach (var previousLoop in previousLoops)
        {
            var innerLoops = topLevelLoops.Where(x => previousLoop.Contains(x)).ToList();
            previousLoop.AddToNested(innerLoops);
            foreach (var innerLoop in innerLoops)
            {
                innerLoop.OuterLoop = previousLoop;
            }
            // A claimed loop is removed, so it gets only one OuterLoop even if several previous
            // loops contain it.
            topLevelLoops = topLevelLoops.ToList().Except(innerLoops).ToList();
        }
    }
}
