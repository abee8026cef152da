/*
 * Formats and parses length and slope values as text with Revit's UnitFormatUtils, using the Units
 * last given to SetUnits. SetUnits must therefore be called before Format or Parse.
 */
using System;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class UnitConverter : IUnitFormatter
{
    private Units _units;

    public UnitConverter() { }

    /// <summary>
    /// The true argument asks for text that is suited to editing.
    /// </summary>
    private  string ConvertToString(double value, ForgeTypeId specTypeId) => UnitFormatUtils.Format(_units, specTypeId, value, true);
    private  bool TryConvert(string value, ForgeTypeId specTypeId, out double result) => UnitFormatUtils.TryParse(_units, specTypeId, value, out result);

    public  string Format(double value, InternalUnitType type)
    {           
        var specTypeId = GetSpecTypeId(type);
        return ConvertToString(value, specTypeId);            
    }
    public bool Parse(string value, InternalUnitType type, out double result)
    {
        var specTypeId = GetSpecTypeId(type);
        return TryConvert(value, specTypeId, out result);
    }
    public void SetUnits(Units units)
    {
        _units = units;
    }

    /// <summary>
    /// Maps the two supported unit kinds to Revit spec ids. Any other value throws
    /// ArgumentOutOfRangeException before formatting or parsing begins.
    /// </summary>
    private  ForgeTypeId GetSpecTypeId(InternalUnitType type)
    {
        switch (type)
        {
            case InternalUnitType.Length:
                return SpecTypeId.Length;
            case InternalUnitType.Slope:
                return SpecTypeId.Slope;
            default:
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
        }
    }
}
