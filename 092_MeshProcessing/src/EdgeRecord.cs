/*
 * Holds one edge together with a boolean flag telling whether that edge is constrained.
 */
using MeshProcessing.Common.PolyTriangulation;

internal sealed class EdgeRecord
{
    public Edge SourceEdge;
    public bool IsConstrained;
}
