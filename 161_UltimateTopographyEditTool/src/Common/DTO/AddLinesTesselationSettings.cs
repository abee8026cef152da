/*
 * Immutable options for tessellating added lines: a curve option with a distance and a count, plus
 * a validity flag.
 */
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Common.DTO;

internal class AddLinesTesselationSettings
{
    public AddLinesTesCurveOption Option { get; }
    public double Distance { get; }
    public int Count { get; }
    public bool IsValid { get; }

    public AddLinesTesselationSettings(AddLinesTesCurveOption option, double distance, int count, bool isValid)
    {
        Option = option;
        Distance = distance;
        Count = count;
        IsValid = isValid;
    }

    /// <summary>
    /// Default option with zero distance and zero count, flagged invalid.
    /// </summary>
    public static AddLinesTesselationSettings GetInvalid()
    {
        return new AddLinesTesselationSettings(AddLinesTesCurveOption.Default, 0, 0, false);
    }
}
