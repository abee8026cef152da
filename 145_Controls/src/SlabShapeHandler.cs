using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Decides whether slab-shape editing applies, combining point sampling, curve distance, an
/// enablement check and the tool host.
/// </summary>
internal sealed class SlabShapeHandler : IUsageCheck
{
    private readonly IPointSampler pointSampler;
    private readonly CurveDistanceAnalyser curveDistanceAnalyser;
    private readonly IEnablementCheck enablementCheck;
    private readonly IToolHost toolHost;
    private Document document;

    public SlabShapeHandler(IPointSampler pointSampler, CurveDistanceAnalyser curveDistanceAnalyser, IEnablementCheck enablementCheck, IToolHost toolHost)
    {
        this.pointSampler = pointSampler;
        this.curveDistanceAnalyser = curveDistanceAnalyser;
        this.enablementCheck = enablementCheck;
        this.toolHost = toolHost;
    }
}
