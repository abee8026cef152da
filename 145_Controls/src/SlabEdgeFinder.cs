namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Adjusts contour points using the injected R-tree indexer.
/// </summary>
internal sealed class SlabEdgeFinder : IContourPointAdjuster
{
    private readonly IRTreeIndexer treeIndexer;
    public SlabEdgeFinder(IRTreeIndexer treeIndexer)
    {
        this.treeIndexer = treeIndexer;
    }
}
