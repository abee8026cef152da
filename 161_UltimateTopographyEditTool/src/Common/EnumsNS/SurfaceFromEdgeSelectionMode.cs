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
        Contour = 2,
        DetailLines = 3,
        Grid = 4,
        CreateSurfaceFromEdge = 5,
        CreateSurfaceFromEdgeForTopo = 6,
        SurfaceBody = 7
    }
}
