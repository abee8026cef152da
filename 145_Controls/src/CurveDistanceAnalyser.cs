namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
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
