/*
 * Splits a list of triangles into groups linked by touching, directly or through a chain of other
 * triangles. All triangles go into an R-tree from the injected builder, and a hash set tracks
 * those not yet grouped. GroupConnected keeps taking any remaining triangle and spreading out from
 * it with a stack, removing each triangle found from both tree and set so later searches cannot
 * find it again.
 */
using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using RTree;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

// ReSharper disable InvertIf
// ReSharper disable SimplifyLinqExpressionUseAll

internal sealed class TriangleGrouper : LoopBuilder
{
    private readonly ISpatialIndexBuilder _spatialIndexBuilder;

    public TriangleGrouper(ISpatialIndexBuilder spatialIndexBuilder)
    {
        _spatialIndexBuilder = spatialIndexBuilder;
    }

    /// <summary>
    /// For example, if A touches B, B touches C and D touches none of them, the result is the two
    /// groups {A, B, C} and {D}; an empty input gives an empty list.
    /// </summary>
    public IList<IList<ITriangle>> GroupConnected(IList<ITriangle> triangles)
    {
        var result = new List<IList<ITriangle>>();
        var trianglesHashSet = triangles.ToHashSet();
        var tree = CreateRTreeOfTriangles(triangles);

        // The loop ends because each CreateNewFigure call removes at least its starting triangle
        // from the set.
        while (trianglesHashSet.Any())
        {
            var triangle = trianglesHashSet.FirstOrDefault();

            var newFigure = CreateNewFigure(triangle, trianglesHashSet, tree);
            result.Add(newFigure);
        }

        return result;
    }

    private IList<ITriangle> CreateNewFigure(ITriangle firstTriangle, HashSet<ITriangle> trianglesHashSet, RTree<ITriangle> tree)
    {
        var result = new List<ITriangle> { firstTriangle };
        var stack = new Stack<ITriangle>();
        stack.Push(firstTriangle);

        while (stack.Any())
        {
            var triangle = stack.Pop();

            // This removal matters only for the starting triangle; every other popped triangle was
            // already removed as a neighbour, so the call finds nothing to delete.
            RemoveFromTree(tree, new List<ITriangle> { triangle });
            RemoveFromList(trianglesHashSet, new List<ITriangle> { triangle });

            // A triangle counts as touching when any corner point of the one lies inside the other;
            // candidates come only from bounding boxes that intersect its own.
            var neigbours = GetNeigbours(triangle, tree);

            // Removing neighbours before pushing them keeps a triangle reachable from several
            // others from being added to the group twice.
            RemoveFromTree(tree, neigbours);
            RemoveFromList(trianglesHashSet, neigbours);
            AddToStack(stack, neigbours);
            AddToList(result, neigbours);
        }

        return result;
    }

    private void AddToList(List<ITriangle> list, IList<ITriangle> items)
    {
        list.AddRange(items);
    }

    private void AddToStack(Stack<ITriangle> stack, IList<ITriangle> items)
    {
        foreach (var item in items)
        {
            stack.Push(item);
        }
    }

    private void RemoveFromList(HashSet<ITriangle> list, IList<ITriangle> items)
    {
        foreach (var item in items)
        {
            if (list.Contains(item))
            {
                list.Remove(item);
            }
        }
    }

    private void RemoveFromTree(RTree<ITriangle> tree, IList<ITriangle> items)
    {
        foreach (var trianglesToDelete in items)
        {
            // Delete is only called for a triangle still present in the tree, so a second removal
            // of the same triangle does nothing.
            var result = tree.Contains(trianglesToDelete.Rectangle)
                .Any(x => x.Equals(trianglesToDelete));

            if (result)
            {
                tree.Delete(trianglesToDelete.Rectangle, trianglesToDelete);
            }
        }
    }

    private IList<ITriangle> GetNeigbours(ITriangle triangle, RTree<ITriangle> tree)
    {
        var intersectionRectangle = triangle.Rectangle;

        var results = tree.Intersects(intersectionRectangle)
            .Where(x => IsInsideTriangle(triangle, x))
            .ToList();

        return results;
    }

    private bool IsInsideTriangle(ITriangle triangle, ITriangle targetTriangles)
    {
        // Both directions are tested because a small triangle lying wholly inside a large one has
        // all its corners inside the large one, while none of the large one's corners lie inside
        // it.
        return triangle.Points
            .Any(point => targetTriangles.IsPointInsideTriangle(point))
            || targetTriangles.Points.Any(point => triangle.IsPointInsideTriangle(point));
    }

    private RTree<ITriangle> CreateRTreeOfTriangles(IList<ITriangle> triangles)
    {
        return _spatialIndexBuilder.BuildIndex(triangles, 0.001);
    }
}
