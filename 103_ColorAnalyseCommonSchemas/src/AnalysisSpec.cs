using ColorAnalyseCommonSchemas.Misc;

/// <summary>
/// The value range found for one source and analysis type: the source's name and link, the lowest
/// and highest value.
/// </summary>
internal sealed class AnalysisSpec
{
    private readonly string _uniqueId;
    private readonly string _linkUniqueId;
    private readonly double _startValue;
    private readonly double _endValue;
    private readonly AnalysType _analysType;

    public AnalysisSpec(string uniqueId, string linkUniqueId, double startValue, double endValue, AnalysType analysType)
    {
        _uniqueId = uniqueId;
        _linkUniqueId = linkUniqueId;
        _startValue = startValue;
        _endValue = endValue;
        _analysType = analysType;
    }

    public AnalysType AnalysType => _analysType;

    public double GetEndValue() => _endValue;

    public double GetStartValue() => _startValue;

    public string UniqueId => _uniqueId;
}
