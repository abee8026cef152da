namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Adds no members; it exists so the CurveConverterBase behaviour can be supplied where an
/// ICurveSplitResultProvider is required.
/// </summary>
internal sealed class CurveConverterBase2
    : CurveConverterBase,
    ICurveSplitResultProvider
{
    public CurveConverterBase2(
        )
    {
    }
}
