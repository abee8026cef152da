using UltimateTopographyEditTool.Common.EnumsNS;

/// <summary>
/// Holds line-adding settings. No constructor sets _isVisibilityConditionApplied, so IsEnabled
/// always returns false.
/// </summary>
internal sealed class AddLinesOptions
{
    private readonly TopographyEnums.PointMode _mode;
    private readonly AddLinesTesCurveOption _addLinesOption;
    private readonly int _pointsAmount;
    private readonly double _distanceBetweenPoints;
    private readonly bool _isVisibilityConditionApplied;

    public AddLinesOptions(
        TopographyEnums.PointMode mode,
        AddLinesTesCurveOption addLinesOption,
        int pointsAmount,
        double distanceBetweenPoints)
    {
        _mode = mode;

        _addLinesOption = addLinesOption;

        _pointsAmount = pointsAmount;

        _distanceBetweenPoints = distanceBetweenPoints;
    }

    public TopographyEnums.PointMode Mode => _mode;

    public AddLinesTesCurveOption GetCurveOption()
    {
        return _addLinesOption;
    }

    public int GetSampleCount()
    {
        return _pointsAmount;
    }

    /// <summary>
    /// Returns the distance between points given to the constructor.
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
    /// Defaults: SmartPoint mode, spacing by distance between points, 5 points and a distance of
    /// 10.0.
    /// </summary>
    public static AddLinesOptions CreateDefault()
    {
        return new AddLinesOptions(
            TopographyEnums.PointMode.SmartPoint,
            AddLinesTesCurveOption.DistanceBetweenPoints,
            5,
            10.0);
    }
}
