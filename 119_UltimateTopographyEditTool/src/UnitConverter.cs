/*
 * Formats and parses numbers with the Revit Units stored in the instance, first mapping the tool's
 * InternalUnitType to a Revit spec id. SetUnits must be called before formatting or parsing,
 * because the helpers pass the stored Units straight to UnitFormatUtils.
 */
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal sealed class UnitConverter : IUnitFormatter
{
    private Autodesk.Revit.DB.Units units;
    public UnitConverter() { }

    private string format(double value, Autodesk.Revit.DB.ForgeTypeId unit)
    {
        // The final true asks for formatting meant for editing rather than for display.
        return Autodesk.Revit.DB.UnitFormatUtils.Format(this.units, unit, value, true);
    }

    private bool tryParse(string str,
        Autodesk.Revit.DB.ForgeTypeId unit, out double value)
    {
        // Returns false instead of throwing when the text cannot be parsed for the given spec.
        return Autodesk.Revit.DB.UnitFormatUtils.TryParse(this.units, unit, str, out value);
    }

    public string FormatValue(
        double value, InternalUnitType internalUnit)
    {
        var unit = this.GetSpecTypeId(internalUnit);
        return this.format(value, unit);
    }

    public bool TryParseValue(string str,
        InternalUnitType internalUnitType, out double value)
    {
        var unit = this.GetSpecTypeId(internalUnitType);
        return this.tryParse(str, unit, out value);
    }

    /// <summary>
    /// Revit 설정에 바뀐 정보 적용
    /// </summary>
    public void SetUnits(Autodesk.Revit.DB.Units units)
    {
        this.units = units;
    }

    private Autodesk.Revit.DB.ForgeTypeId GetSpecTypeId(InternalUnitType internalUnit)
    {
        // Any value other than the two handled cases throws ArgumentOutOfRangeException.
        switch (internalUnit)
        {
            case InternalUnitType.Length:
                return Autodesk.Revit.DB.SpecTypeId.Length;
            case InternalUnitType.MeterLength:
                return Autodesk.Revit.DB.SpecTypeId.Slope;
            default:
                throw new System.ArgumentOutOfRangeException(nameof(internalUnit), internalUnit, null);
        }
    }
}
