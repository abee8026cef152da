/// <summary>
/// Border collector that relies on the supplied R-tree indexer.
/// </summary>
internal sealed class CurveDistanceAnalyser : BorderCollector
{
    private readonly IRTreeIndexer _RTreeIndexer;
   
    public CurveDistanceAnalyser(IRTreeIndexer rTreeIndexer)
    {                          
        _RTreeIndexer = rTreeIndexer;
    }
}
