using Autodesk.Revit.DB;

/// <summary>
/// Plain value holder; the tolerance getters return the distance, count and max angle deviation in
/// that order.
/// </summary>
internal sealed class ToleranceSet
{
    private readonly double _distance;
    private readonly double _count;
    private readonly double _maxAngleDeviation;
    private readonly TopographyEnums.ExtentKind _type;
    private readonly BuiltInCategory _buildInCategory;

    public ToleranceSet(double distance, double count, double maxAngleDeviation, 
        TopographyEnums.ExtentKind type, BuiltInCategory buildInCategory)
    {
        _distance = distance;
        _count = count;
        _maxAngleDeviation = maxAngleDeviation;
        _type = type;
        _buildInCategory = buildInCategory;
    }

    public double GetFirstTolerance()
    {
        return _distance;
    }

    public double GetSecondTolerance()
    {
        return _count;
    }

    public double GetThirdTolerance()
    {
        return _maxAngleDeviation;
    }

    public TopographyEnums.ExtentKind Type => _type;

    public BuiltInCategory GetCategory()
    {
        return _buildInCategory;
    }
}
