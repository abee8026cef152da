/*
 * Maps an analysis type to the internal unit its values use: slope stays slope, elevation becomes
 * length, and any other type is a plain number.
 */
using ColorAnalyseCommonSchemas.Misc;

internal static class AnalysTypeExtensions
{
    public static InternalUnitType ToInternalUnit(this AnalysType type)
    {
        switch (type)
        {
            case AnalysType.Slope:
                return InternalUnitType.Slope;
            case AnalysType.Elevation:
                return InternalUnitType.Length;
            default:
                return InternalUnitType.Number;
        }
    }
}
