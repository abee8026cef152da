/// <summary>
/// Merges lines with the help of an injected RTree indexer.
/// </summary>
internal sealed class CurveRTreeSource : ILineMerger2
{
    private readonly IRTreeIndexer rTreeIndexer;

    public CurveRTreeSource(IRTreeIndexer rTreeIndexer)
    {
        this.rTreeIndexer = rTreeIndexer;
    }
}
