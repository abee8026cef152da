/*
 * Contract that formats doubles as text and parses text back, TryParse style, for an
 * InternalUnitType, using the Revit Units given through SetUnits.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Common;

namespace InsertCivilData.Entities.UnitsConverter
{
    internal interface IUnitsConverter
    {
        string Format(double value, InternalUnitType internalUnitType);
        bool Parse(string text, InternalUnitType internalUnitType, out double value);
        void SetUnits(Units units);
    }
}
