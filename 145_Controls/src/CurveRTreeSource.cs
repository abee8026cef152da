namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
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
