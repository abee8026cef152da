using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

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
