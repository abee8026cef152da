/*
 * Turns a flat list of loop nodes into two hierarchies held in a SketchNodeBuckets. MergeGroups
 * works on new nodes built from the inputs: it attaches clip copies of loops to other loops,
 * groups the nodes by containment through TryAddChild, trims overlaps and stores copies of the
 * result as the secondary nodes. The primary nodes are built from a second set of copies: covered
 * loops are removed, each remaining loop is split by its clips, and the pieces are nested with the
 * largest area first.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using System.Collections.Generic;
using System.Linq;

internal static class TreeMerger
{
    public static SketchNodeBuckets MergeGroups(List<LoopNode> inputNodes)
    {
        var result = new SketchNodeBuckets();

        // A null or invalid input list gives an empty result.
        if (inputNodes == null || !CollectionChecks.IsValid(inputNodes))
        {
            return new SketchNodeBuckets();
        }

        var items = inputNodes.Select(p => new LoopNode(p)).ToList();

        foreach (var item1 in items)
        {
            var items2 = items.Where(p => p != item1).ToList();

            foreach (var item2 in items2)
            {
                // item2 qualifies only when AnyPointInsideLoop, with item2's outline as the first
                // argument, is false for every node except item1, and item2 itself is among the
                // nodes checked.
                if (!items2.Any(p => CurveLoopGeometry.AnyPointInsideLoop(item2.GetOutline(), p.GetOutline())))
                {
                    var isNeedInclude = false;

                    // A clip copy of item2 is added to item1 unless item1 already has a clip child
                    // for which AnyPointInsideLoop(clip outline, item2 outline) holds.
                    if (item1.GetChildren() != null && CollectionChecks.IsValid(item1.GetChildren()))
                    {
                        isNeedInclude = item1.GetChildren()
                            .Where(p => p.IsClip())
                            .Any(p => CurveLoopGeometry.AnyPointInsideLoop(p.GetOutline(), item2.GetOutline()));
                    }

                    if (!isNeedInclude)
                    {
                        var needToCut = new LoopNode(item2);
                        needToCut.SetIsClip(true);

                        item1.GetChildren().Add(needToCut);
                    }
                }
            }
        }

        var mergedItems = GroupByContainment(items);

        foreach (var node in mergedItems)
        {
            var childrenToRemove = new List<LoopNode>();

            // Matches are collected first and removed afterwards, so the children collection is
            // not changed while it is being enumerated.
            foreach (var child in node.GetChildren())
            {
                if (inputNodes.Any(p => p == child))
                {
                    childrenToRemove.Add(child);
                }
            }

            foreach (var child in childrenToRemove)
            {
                node.GetChildren().Remove(child);
            }
        }

        mergedItems = CurveLoopOffsetter.TrimOverlaps(mergedItems);

        result.SetSecondaryNodes(mergedItems.Select(p => new LoopNode(p)).ToList());

        // The secondary nodes and this primary pipeline each get their own copies of the trimmed
        // nodes.
        var uncoveredItems = CurveLoopOffsetter.RemoveCoveredLoops(mergedItems.Select(p => new LoopNode(p)).ToList());

        var splitItems = new List<LoopNode>();

        foreach (var node in uncoveredItems)
        {
            var parts = node.SplitByClips();
            splitItems.AddRange(parts);
        }

        var primaryNodes = NestByArea(splitItems);
        result.SetPrimaryNodes(primaryNodes);

        return result;
    }


    #region Private Methods

    /// <summary>
    /// Sorting by descending area places larger loops first, so a smaller loop can be inserted
    /// under a larger one, and any loop that TryInsert rejects becomes a new root. For areas 50,
    /// 200 and 10, the processing order is 200, 50, 10.
    /// </summary>
    private static List<LoopNode> NestByArea(List<LoopNode> inputNodes)
    {
        var sortedNodes = inputNodes
            .OrderByDescending(p => ExporterIFCUtils.ComputeAreaOfCurveLoops(new List<CurveLoop> { p.GetOutline() }))
            .ToList();

        var result = new List<LoopNode>();

        foreach (var node in sortedNodes)
        {
            if (!TryInsert(result, node))
            {
                result.Add(node);
            }
        }

        return result;
    }

    /// <summary>
    /// Drains a queue and offers each node to every current root through TryAddChild. Replace drops
    /// that root and requeues the returned nodes, while Requeue keeps the root and requeues them;
    /// in both cases the current node is not added. Any other context moves on to the next root,
    /// and a node that no root handles becomes a root. Roots are iterated over a snapshot because
    /// Replace removes items from the list.
    /// </summary>
    private static List<LoopNode> GroupByContainment(List<LoopNode> inputNodes)
    {
        var result = new List<LoopNode>();
        var queue = new Queue<LoopNode>(inputNodes);

        while (queue.Any())
        {
            var current = queue.Dequeue();
            var handled = false;

            foreach (var node in result.ToList())
            {
                var input = node.TryAddChild(current);

                if (input.GetContext() == SketchContext.None)
                {
                    continue;
                }

                if (input.GetContext() == SketchContext.Replace)
                {
                    result.Remove(node);

                    foreach (var item in input.GetNodes())
                    {
                        queue.Enqueue(item);
                    }

                    handled = true;
                    break;
                }

                if (input.GetContext() == SketchContext.Requeue)
                {
                    foreach (var item in input.GetNodes())
                    {
                        queue.Enqueue(item);
                    }

                    handled = true;
                    break;
                }
            }

            if (!handled)
            {
                result.Add(current);
            }
        }

        return result;
    }

    /// <summary>
    /// Places candidate under the first node for which AreLoopsSeparated(candidate, node) holds and
    /// whose children do not block it. A child blocks it if it is a clip that IsSameLoopReversed
    /// matches, a non-clip that is not separated from candidate, or a child that already holds
    /// candidate. Returns false when no node qualifies.
    /// </summary>
    private static bool TryInsert(List<LoopNode> nodes, LoopNode candidate)
    {
        foreach (var node in nodes)
        {
            if (CurveLoopGeometry.AreLoopsSeparated(candidate.GetOutline(), node.GetOutline()))
            {
                var hasSameClip = false;
                var hasOverlappingChild = false;
                var hasCandidateInside = false;

                if (node.GetChildren() != null)
                {
                    hasSameClip = node.GetChildren()
                        .Where(p => p.IsClip())
                        .Any(p => CurveLoopGeometry.IsSameLoopReversed(p.GetOutline(), candidate.GetOutline()));

                    hasOverlappingChild = node.GetChildren()
                        .Where(p => !p.IsClip())
                        .Any(p => !CurveLoopGeometry.AreLoopsSeparated(p.GetOutline(), candidate.GetOutline()));

                    hasCandidateInside = node.GetChildren()
                        .Where(p => p.GetChildren() != null)
                        .Any(p => p.GetChildren().Any(c => c == candidate));
                }

                if (!(hasSameClip | hasOverlappingChild | hasCandidateInside))
                {
                    var added = false;

                    // If a non-clip child matches candidate through IsSameLoopReversed, placement
                    // recurses into that child's non-clip children and falls back to adding
                    // candidate to the child itself; otherwise candidate joins the node's own
                    // children.
                    foreach (var child in node.GetChildren())
                    {
                        if (!child.IsClip() && CurveLoopGeometry.IsSameLoopReversed(candidate.GetOutline(), child.GetOutline()))
                        {
                            if (!TryInsert(child.GetChildren().Where(p => !p.IsClip()).ToList(), candidate))
                            {
                                child.GetChildren().Add(candidate);
                            }

                            added = true;
                            break;
                        }
                    }

                    if (!added)
                    {
                        node.GetChildren().Add(candidate);
                    }

                    return true;
                }
            }
        }

        return false;
    }

    #endregion
}
