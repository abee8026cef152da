/*
 * Immutable holder of curve point options: the chosen AddLinesTesCurveOption, a spacing distance,
 * a point count and a validity flag, all set once in the constructor and read back through
 * getters.
 */
using UltimateTopographyEditTool.Common.EnumsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CurveOptionSettings
{
    private readonly double _DistanceBetweenPointsOption;

    public CurveOptionSettings(AddLinesTesCurveOption AddLinesTesCurveOption,
                               double DistanceBetweenPointsOption,
                               int PointsOptions,
                               bool RetrievalOperationOptionState)
    {
        Option = AddLinesTesCurveOption;
        _DistanceBetweenPointsOption = DistanceBetweenPointsOption;
        Count = PointsOptions;
        IsValid = RetrievalOperationOptionState;
    }

    public AddLinesTesCurveOption Option { get; }

    public double GetDistance()
    {
        return _DistanceBetweenPointsOption;
    }

    public int Count { get; }

    public bool IsValid { get; }

    public static CurveOptionSettings CreateDefault()
    {
        // The default picks DistanceBetweenPoints with zero distance and zero count, and sets
        // IsValid to false.
        return new CurveOptionSettings(AddLinesTesCurveOption.DistanceBetweenPoints, 0.0d, 0, false);
    }
}
