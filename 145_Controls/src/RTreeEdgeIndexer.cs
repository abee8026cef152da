using Autodesk.Revit.DB;

internal sealed class RTreeEdgeIndexer : IPointPairGrouper
{
    private readonly IRTreeIndexer rTreeIndexer;
    /// <summary>
    /// Spatial index over edges, each stored as a pair of end points.
    /// </summary>
    private RTree.RTree<(XYZ, XYZ)> edgesTree;

    public RTreeEdgeIndexer(IRTreeIndexer rTreeIndexer)
    {
        this.rTreeIndexer = rTreeIndexer;
    }
}
