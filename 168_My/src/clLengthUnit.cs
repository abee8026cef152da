using System;
using Autodesk.Revit.DB;

namespace ValidatorForBigValues.Modules
{
    /// <summary>
    /// The length unit as the unit connectors (clFunction21/22) read it from the document and hand it
    /// to the host's conversion.
    /// </summary>
    public partial class clLengthUnit
    {
        /// <summary>
        /// From the unit's catalog name ("METERS", "DECIMAL_FEET") or display unit name ("DUT_METERS").
        /// </summary>
        public clLengthUnit(string unitName)
        {
            string name = unitName.ToUpperInvariant().Replace("DUT_", string.Empty);
            UnitName = name.StartsWith("DECIMETER") ? UnitsName.Decimeter
                : name.StartsWith("CENTIMETER") ? UnitsName.Centimeter
                : name.StartsWith("MILLIMETER") ? UnitsName.Milimeter
                : name.StartsWith("METER") ? UnitsName.Meter
                : name.Contains("FEET") || name.Contains("FOOT") ? UnitsName.Foot
                : name.Contains("INCH") ? UnitsName.Inch
                : throw new ArgumentException("Not a length unit: " + unitName);
        }

        /// <summary>The display unit (Revit 2021 and before), as its number.</summary>
        public int ToR21Format() => (int)new FormatOptions(ToR22Format(), 1).DisplayUnits;

        /// <summary>The unit id (Revit 2022 and later).</summary>
        public ForgeTypeId ToR22Format()
        {
            switch (UnitName)
            {
                case UnitsName.Foot: return UnitTypeId.Feet;
                case UnitsName.Inch: return UnitTypeId.Inches;
                case UnitsName.Meter: return UnitTypeId.Meters;
                case UnitsName.Decimeter: return UnitTypeId.Decimeters;
                case UnitsName.Centimeter: return UnitTypeId.Centimeters;
                default: return UnitTypeId.Millimeters;
            }
        }
    }
}
