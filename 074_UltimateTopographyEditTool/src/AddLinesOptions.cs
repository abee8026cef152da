using ToolStep = UltimateTopographyEditTool.Common.EnumsNS.MainMode; // ToolStep is 161's MainMode under another name
using UltimateTopographyEditTool.Common.EnumsNS;
using PointInputMode = UltimateTopographyEditTool.Common.EnumsNS.AddLinesMainMode; // PointInputMode is 161's AddLinesMainMode under another name
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Immutable settings for adding lines; UseLinesFromLinks is never set by the constructor, so it
/// stays false.
/// </summary>
internal sealed class AddLinesOptions
{
    private readonly PointInputMode snapMethod;
    private readonly AddLinesTesCurveOption curveOption;
    private readonly int segmentCount;
    private readonly double tolerance;
    private readonly bool useLinesFromLinks;


    public AddLinesOptions(
        PointInputMode snap,
        AddLinesTesCurveOption option,
        int segments,
        double toleranceValue)
    {
        snapMethod = snap;
        curveOption = option;
        segmentCount = segments;
        tolerance = toleranceValue;
    }


    public PointInputMode GetSnapMethod() => snapMethod;


    public AddLinesTesCurveOption GetCurveOption() => curveOption;


    public int GetSegmentCount() => segmentCount;


    public double GetTolerance() => tolerance;


    public bool UseLinesFromLinks => useLinesFromLinks;


    /// <summary>
    /// Defaults: smart point snapping, spacing by distance between points, 5 segments and tolerance
    /// 10.0.
    /// </summary>
    public static AddLinesOptions CreateDefault()
    {
        return new AddLinesOptions(PointInputMode.SmartPoint, AddLinesTesCurveOption.DistanceBetweenPoints, 5, 10.0);
    }
}
