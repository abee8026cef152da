/*
 * Holds one immutable set of add-lines settings: a main mode, a curve option, a point count and a
 * distance, all fixed by the constructor. CreateDefault supplies a preset, and callers read the
 * values back through the Mode property and the getter methods.
 */
using UltimateTopographyEditTool.Common.EnumsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class AddLinesOptions
{
    private readonly UltimateTopographyEditTool.Common.EnumsNS.AddLinesMainMode _mode;
    private readonly AddLinesTesCurveOption _addLinesOption;
    private readonly int _pointsAmount;
    private readonly double _distanceBetweenPoints;
    private readonly bool _isVisibilityConditionApplied;

    public AddLinesOptions(
        UltimateTopographyEditTool.Common.EnumsNS.AddLinesMainMode mode,
        AddLinesTesCurveOption addLinesOption,
        int pointsAmount,
        double distanceBetweenPoints)
    {
        _mode = mode;

        _addLinesOption = addLinesOption;

        _pointsAmount = pointsAmount;

        _distanceBetweenPoints = distanceBetweenPoints;
    }

    public UltimateTopographyEditTool.Common.EnumsNS.AddLinesMainMode Mode => _mode;

    public AddLinesTesCurveOption GetCurveOption()
    {
        return _addLinesOption;
    }

    public int GetSampleCount()
    {
        return _pointsAmount;
    }

    /// <summary>
    /// Returns the value passed as distanceBetweenPoints unchanged; no tolerance is computed here.
    /// </summary>
    public double GetTolerance()
    {
        return _distanceBetweenPoints;
    }

    public bool IsEnabled()
    {
        return _isVisibilityConditionApplied;
    }

    /// <summary>
    /// The preset uses SmartPoint mode with the DistanceBetweenPoints curve option, 5 as the point
    /// count and 10.0 as the distance.
    /// </summary>
    public static AddLinesOptions CreateDefault()
    {
        return new AddLinesOptions(
            UltimateTopographyEditTool.Common.EnumsNS.AddLinesMainMode.SmartPoint,
            AddLinesTesCurveOption.DistanceBetweenPoints,
            5,
            10.0);
    }
}
