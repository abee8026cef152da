namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Formats and parses values by internal unit type using the units that were set.
/// </summary>
internal interface IUnitFormatter
{
    string FormatValue(double value, InternalUnitType unitType);
    /// <summary>
    /// Follows the Try pattern: returns false rather than throwing when text does not parse.
    /// </summary>
    bool TryParseValue(string text, InternalUnitType unitType, out double value);
    void SetUnits(Autodesk.Revit.DB.Units units);
}
