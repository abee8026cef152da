using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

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
