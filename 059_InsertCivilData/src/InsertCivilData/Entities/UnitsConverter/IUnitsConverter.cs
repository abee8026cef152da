/*
 * Declares formatting and parsing length or slope values as text, where Parse reports success
 * through its bool result, plus a SetUnits that takes Revit Units.
 */
using InsertCivilData.Common;
using Autodesk.Revit.DB;

namespace InsertCivilData.Entities.UnitsConverter
{
    internal interface IUnitsConverter
    {
        string Format(double value, InternalUnitType internalUnitType);
        bool Parse(string text, InternalUnitType internalUnitType, out double value);

        void SetUnits(Autodesk.Revit.DB.Units units);
    }
}
