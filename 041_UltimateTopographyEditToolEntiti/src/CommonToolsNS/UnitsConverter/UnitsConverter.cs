/*
 * Formats numbers as text and parses text back to numbers for lengths and slopes, through Revit's
 * UnitFormatUtils and a Units object supplied by SetUnits. The public Format and Parse first map
 * the InternalUnitType to a ForgeTypeId spec. They then call private overloads that pass in the
 * stored units. The units field stays null until SetUnits is called, so that call has to come
 * first.
 */
using Autodesk.Revit.DB;
using System;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.UnitsConverter
{
    internal class UnitsConverter : IUnitsConverter
    {
        private Units _units;

        private string Format(double value, ForgeTypeId specTypeId)
        {
            // The final true is UnitFormatUtils' forEditing flag, which asks for text suitable for
            // an edit field.
            return UnitFormatUtils.Format(_units, specTypeId, value, true);
        }

        private bool Parse(string text, ForgeTypeId specTypeId, out double value)
        {
            return UnitFormatUtils.TryParse(_units, specTypeId, text, out value);
        }

        public string Format(double value, InternalUnitType internalUnitType)
        {
            ForgeTypeId id = ConvertInternalUnitTypeToSpecTypeId(internalUnitType);
            return Format(value, id);
        }

        public bool Parse(string text, InternalUnitType internalUnitType, out double value)
        {
            ForgeTypeId id = ConvertInternalUnitTypeToSpecTypeId(internalUnitType);
            return Parse(text, id, out value);
        }

        public void SetUnits(Units units)
        {
            _units = units;
        }

        private ForgeTypeId ConvertInternalUnitTypeToSpecTypeId(InternalUnitType internalUnitType)
        {
            switch (internalUnitType)
            {
                case InternalUnitType.Length: return SpecTypeId.Length;
                case InternalUnitType.Slope: return SpecTypeId.Slope;
                // Only Length and Slope map to a spec; any other value throws here, before any
                // formatting or parsing happens.
                default: throw new ArgumentOutOfRangeException(nameof(internalUnitType), internalUnitType, null);
            }
        }
    }
}
