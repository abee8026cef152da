/*
 * Formats and parses length and slope values as text, using the Units object last passed to
 * SetUnits. The public overloads map an InternalUnitType to a spec id and pass the work on to
 * UnitFormatUtils. SetUnits must be called first, because both paths go through the stored units.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Common;

namespace InsertCivilData.Entities.UnitsConverter
{
    internal class UnitsConverter : IUnitsConverter
    {
        private Units _units;
        public UnitsConverter()
        {
        }

        private string Format(double value, ForgeTypeId specTypeId)
        {
            // The true argument asks for formatting suited to editing.
            return UnitFormatUtils.Format(_units, specTypeId, value, true);
        }

        private bool Parse(string text, ForgeTypeId specTypeId, out double value)
        {
            // TryParse returns false instead of throwing when the text can't be read; value holds
            // the result only on success.
            return UnitFormatUtils.TryParse(_units, specTypeId, text, out value);
        }

        public string Format(double value, InternalUnitType internalUnitType)
        {
            var specTypeId = ConvertInternalUnitTypeToSpecTypeId(internalUnitType);
            return Format(value, specTypeId);
        }

        public bool Parse(string text, InternalUnitType internalUnitType, out double value)
        {
            var specTypeId = ConvertInternalUnitTypeToSpecTypeId(internalUnitType);
            return Parse(text, specTypeId, out value);
        }

        public void SetUnits(Units units)
        {
            _units = units;
        }

        private ForgeTypeId ConvertInternalUnitTypeToSpecTypeId(InternalUnitType internalUnitType)
        {
            // Only Length and Slope are mapped; any other type throws.
            return internalUnitType switch
            {
                InternalUnitType.Length => SpecTypeId.Length,
                InternalUnitType.Slope => SpecTypeId.Slope,
                _ => throw new ArgumentOutOfRangeException("Тип данных не поддерживается", internalUnitType,
                    null)
            };
        }
    }
}
