/// <summary>
/// Builds contour lines with the help of an injected RTree indexer.
/// </summary>
internal sealed class ContourBuilder : ILineCollector
{
    private readonly IRTreeIndexer rTreeIndexer;

    public ContourBuilder(IRTreeIndexer rTreeIndexer)
    {
        this.rTreeIndexer = rTreeIndexer;
    }
}
