using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;

/// <summary>
/// Compares curves through an R-tree point comparer, a tree indexer and a segment editor, all
/// supplied by injection.
/// </summary>
internal sealed class TopoComparisonTask : ICurveDistanceCalculator
{
    private readonly IRTreeXYZComparer comparer;
    private readonly IRTreeIndexer treeIndexer;
    private readonly ISegmentEditor segmentEditor;
    public TopoComparisonTask(IRTreeXYZComparer comparer, IRTreeIndexer treeIndexer, ISegmentEditor segmentEditor)
    {
        this.comparer = comparer;
        this.treeIndexer = treeIndexer;
        this.segmentEditor = segmentEditor;
    }
}
