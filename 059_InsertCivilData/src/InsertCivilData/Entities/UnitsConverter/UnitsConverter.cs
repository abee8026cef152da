/*
 * Converts between text and numbers for length and slope values using a stored Revit Units object
 * and the platform's formatting utilities. Callers pass an internal unit type, which is mapped to
 * a spec id before formatting or parsing, and SetUnits must be called first because both
 * operations read the stored units.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using System;

namespace InsertCivilData.Entities.UnitsConverter
{
    internal class UnitsConverter : IUnitsConverter
    {
        #region Parameters

        /// <summary>
        /// Unset until SetUnits; Format and Parse pass it straight to the Revit utilities.
        /// </summary>
        private Units _units;

        #endregion

        #region Initialization

        public UnitsConverter()
        {

        }

        #endregion

        #region Raw methods

        private string Format(double value, ForgeTypeId specTypeId)
        {
            // The true argument asks for the editing form of the text rather than the display
            // form.
            string text = UnitFormatUtils.Format(_units, specTypeId, value, true);

            return text;
        }

        private bool Parse(string text, ForgeTypeId specTypeId, out double value)
        {
            // Returns false instead of throwing when the text does not parse.
            var result = UnitFormatUtils.TryParse(_units, specTypeId, text, out value);

            return result;
        }
        #endregion

        #region Main methods

        public string Format(double value, InternalUnitType internalUnitType)
        {
            ForgeTypeId specTypeId = ConvertInternalUnitTypeToSpecTypeId(internalUnitType);
            string text = Format(value, specTypeId);

            return text;
        }

        public bool Parse(string text, InternalUnitType internalUnitType, out double value)
        {
            ForgeTypeId specTypeId = ConvertInternalUnitTypeToSpecTypeId(internalUnitType);
            var result = Parse(text, specTypeId, out value);
            
            return result;
        }

        public void SetUnits(Units units)
        {
            _units = units;
        }

        /// <summary>
        /// Only Length and Slope are mapped; any other value throws ArgumentOutOfRangeException.
        /// </summary>
        private ForgeTypeId ConvertInternalUnitTypeToSpecTypeId(InternalUnitType internalUnitType)
        {
            ForgeTypeId forgeTypeId = internalUnitType switch
            {
                InternalUnitType.Length => SpecTypeId.Length,
                InternalUnitType.Slope => SpecTypeId.Slope,
                _ => throw new ArgumentOutOfRangeException(Constants.UnitsConverterCommandName, internalUnitType, null),
            };

            return forgeTypeId;
        }

        #endregion

    }
}
