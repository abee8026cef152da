namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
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
