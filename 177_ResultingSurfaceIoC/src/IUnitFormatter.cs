using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Formats and parses values by unit type. Parse reports success through its bool result.
/// </summary>
internal interface IUnitFormatter
{
    string Format(double value, InternalUnitType unitType);

    bool Parse(string text, InternalUnitType unitType, out double value);

    void SetUnits(Units units);
}
