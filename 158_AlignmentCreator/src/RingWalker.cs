/*
 * Walks the triangles that share a pivot vertex, stepping from triangle to triangle through the
 * neighbor indices stored in each TriangleTopology. Both step methods return false instead of
 * moving when the next triangle would be the start.
 */
using System.Collections.Generic;

struct RingWalker
{
    readonly List<TriangleTopology> triangles;
    readonly int startIndex;
    readonly int pivotVertex;
    /// <summary>
    /// As a struct, each copy keeps its own currentIndex, so a walker passed by value advances only
    /// that copy.
    /// </summary>
    int currentIndex;

    public RingWalker(List<TriangleTopology> triangles, int startIndex, int pivotVertex)
    {
        this.triangles = triangles;
        this.pivotVertex = pivotVertex;
        this.startIndex = this.currentIndex = startIndex;
    }

    public int Current()
    {
        return this.currentIndex;
    }

    public bool MoveNextUnlessStart()
    {
        TriangleTopology node = this.triangles[this.currentIndex];
        // Takes the neighbor stored in the same slot as the pivot, whereas TryMoveNext takes the
        // slot PrevIndex gives.
        int currentConnectedIndex = node.EdgeIndices[node.IndexOfVertex(this.pivotVertex)];
        if (currentConnectedIndex == startIndex)
            return false;
        this.currentIndex = currentConnectedIndex;
        return true;
    }

    public bool TryMoveNext()
    {
        TriangleTopology node = this.triangles[this.currentIndex];
        // Returns false when the current triangle lacks the pivot, where IndexOfVertex gives -1.
        int nextElementIndex = node.IndexOfVertex(this.pivotVertex);
        if (nextElementIndex == -1)
            return false;
        int currentConnectedIndex = node.EdgeIndices[TriangleTopology.PrevIndex[nextElementIndex]];
        if (currentConnectedIndex == startIndex)
            return false;
        this.currentIndex = currentConnectedIndex;
        return true;
    }
}
