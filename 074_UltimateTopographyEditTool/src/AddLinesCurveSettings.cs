/*
 * Immutable settings for adding lines: a curve option, a distance, a count and a flag, plus a
 * default instance.
 */
using UltimateTopographyEditTool.Common.EnumsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class AddLinesCurveSettings
{
    private readonly AddLinesTesCurveOption _option;
    private readonly double _distnace;
    private readonly int _count;
    private readonly bool _isStraight;
    public AddLinesCurveSettings(AddLinesTesCurveOption option, double distance, int count, bool isStraight)
    {
        _option = option;
        _distnace = distance;
        _count = count;
        _isStraight = isStraight;
    }

    public AddLinesTesCurveOption Option => _option;

    public double GetTolerance()
    {
        return _distnace;
    }

    public int Count => _count;

    /// <summary>
    /// Returns the isStraight flag passed to the constructor.
    /// </summary>
    public bool IsEnabled()
    {
        return _isStraight;
    }

    /// <summary>
    /// The default uses DistanceBetweenPoints with zero distance and count and the flag off, so
    /// IsEnabled returns false.
    /// </summary>
    public static AddLinesCurveSettings CreateDefault()
    {
        return new AddLinesCurveSettings(AddLinesTesCurveOption.DistanceBetweenPoints, 0, 0, false);
    }
}
