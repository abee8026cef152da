/*
 * Private helpers over TriangleFaceInfo items indexed in an R-tree by their GetBounds()
 * rectangles. They build the tree, find items whose boxes overlap a given item and narrow those to
 * items sharing an edge with it. They also remove one item from a list, and remove or push item
 * lists across a tree, a hash set and a stack.
 */
using System.Collections.Generic;
using System.Linq;
using RTree;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SpatialItemOperations : IPathGrouper
{
    private void RemoveFromTree(
        RTree<TriangleFaceInfo> tree,
        IList<TriangleFaceInfo> items)
    {
        foreach (var item in items)
        {
            // Each item is looked up by its GetBounds() rectangle, the same key BuildTree uses
            // when adding it.
            tree.Delete(item.GetBounds(), item);
        }
    }

    private void PushAll(
        Stack<TriangleFaceInfo> stack,
        IList<TriangleFaceInfo> items)
    {
        foreach (var item in items)
        {
            stack.Push(item);
        }
    }

    private void RemoveFromSet(
        HashSet<TriangleFaceInfo> set,
        IList<TriangleFaceInfo> items)
    {
        foreach (var item in items)
        {
            set.Remove(item);
        }
    }

    private IList<TriangleFaceInfo> Exclude(
        TriangleFaceInfo excluded,
        IList<TriangleFaceInfo> items)
    {
        // If the item is in the tree, its own bounds intersect themselves, so GetCandidates
        // returns it too; this filter drops it by the != comparison.
        return items
            .Where(item => item != excluded)
            .ToList();
    }

    private IList<TriangleFaceInfo> KeepConnected(
        TriangleFaceInfo kept,
        IList<TriangleFaceInfo> items)
    {
        // Bounding boxes can overlap without the triangles touching, so candidates are narrowed to
        // those for which SharesEdgeWith the kept item is true.
        return items
            .Where(item => item.SharesEdgeWith(kept))
            .ToList();
    }

    private IList<TriangleFaceInfo> GetCandidates(
        RTree<TriangleFaceInfo> tree,
        TriangleFaceInfo item)
    {
        return tree
            .Intersects(item.GetBounds())
            .ToList();
    }

    private RTree<TriangleFaceInfo> BuildTree(
        IList<TriangleFaceInfo> items)
    {
        var tree = new RTree<TriangleFaceInfo>();

        foreach (var item in items)
        {
            tree.Add(item.GetBounds(), item);
        }

        return tree;
    }
}
