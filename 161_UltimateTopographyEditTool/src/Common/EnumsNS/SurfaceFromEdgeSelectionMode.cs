namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Whether an edge or a point is picked for surface-from-edge.
    /// </summary>
    internal enum SurfaceFromEdgeSelectionMode
    {
        Edge = 0,
        Point = 1,
        // Named by the callers; the enum lacked them.
        CreateSurfaceFromEdge = 2,
        CreateSurfaceFromEdgeForTopo = 3,
        DetailLines = 4,
        Grid = 5,
        SurfaceBody = 6
    }
}
