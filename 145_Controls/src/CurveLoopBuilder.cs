using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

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
