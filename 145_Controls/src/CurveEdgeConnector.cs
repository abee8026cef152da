namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal sealed class CurveEdgeConnector : IPointPairTransformer
{
    /// <summary>
    /// Shares the R-tree indexer used by the edge indexer.
    /// </summary>
    private readonly IRTreeIndexer rTreeIndexer;

    public CurveEdgeConnector(IRTreeIndexer rTreeIndexer)
    {
        this.rTreeIndexer = rTreeIndexer;
    }
}
