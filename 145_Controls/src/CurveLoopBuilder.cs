using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;

/// <summary>
/// Builds loops with an RTree point comparer for matching endpoints.
/// </summary>
internal sealed class CurveLoopBuilder: IIntersectionFinder
{
    private readonly IFaceAnalyzer _boolTopoInspectorBoundaryCalculator;
    private readonly IRTreeXYZComparer _rTreeXYZComparer;

    public CurveLoopBuilder(IFaceAnalyzer boolTopoInspectorBoundaryCalculator, IRTreeXYZComparer rTreeXYZComparer)
    {
        _boolTopoInspectorBoundaryCalculator = boolTopoInspectorBoundaryCalculator;
        _rTreeXYZComparer = rTreeXYZComparer;
    }
}
