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
