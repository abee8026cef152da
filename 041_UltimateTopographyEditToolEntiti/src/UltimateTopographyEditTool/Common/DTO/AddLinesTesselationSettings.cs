/*
 * Immutable tessellation settings for added lines: a curve option, a distance and a count, plus a
 * flag telling whether they hold usable values.
 */
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Common.DTO;

internal class AddLinesTesselationSettings
{
    public AddLinesTesselationSettings(AddLinesTesCurveOption option, double distance, int count, bool isValid)
    {
        Option = option;
        Distance = distance;
        Count = count;
        IsValid = isValid;
    }

    public AddLinesTesCurveOption Option { get; }
    public double Distance { get; }
    public int Count { get; }
    public bool IsValid { get; }

    public static AddLinesTesselationSettings GetInvalid()
    {
        // Option, distance and count carry no meaning here; IsValid false is what marks the
        // result.
        return new AddLinesTesselationSettings(AddLinesTesCurveOption.ByStep, 0, 0, false);
    }
}
