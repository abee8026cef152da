// Stand-in for the host (Revit API): converts values between the internal units (feet) and the length units.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public static class UnitUtils
    {
        private static readonly Dictionary<DisplayUnitType, double> PerFoot = new Dictionary<DisplayUnitType, double>
        {
            [DisplayUnitType.DUT_DECIMAL_FEET] = 1,
            [DisplayUnitType.DUT_METERS] = 0.3048,
            [DisplayUnitType.DUT_CENTIMETERS] = 30.48,
            [DisplayUnitType.DUT_MILLIMETERS] = 304.8
        };

        public static double ConvertFromInternalUnits(double value, DisplayUnitType displayUnit) =>
            PerFoot.TryGetValue(displayUnit, out double factor) ? value * factor : throw new Autodesk.Revit.Exceptions.ArgumentException("The unit is not a length unit.");

        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => ConvertFromInternalUnits(value, ToDisplayUnitType(unitTypeId));

        /// <summary>Stand-in only: the display unit of a unit id, by the unit's name.</summary>
        internal static DisplayUnitType ToDisplayUnitType(ForgeTypeId unitTypeId)
        {
            string id = unitTypeId?.TypeId ?? string.Empty;
            if (id.StartsWith("autodesk.unit.unit:feet", StringComparison.Ordinal)) return DisplayUnitType.DUT_DECIMAL_FEET;
            if (id.StartsWith("autodesk.unit.unit:meters", StringComparison.Ordinal)) return DisplayUnitType.DUT_METERS;
            if (id.StartsWith("autodesk.unit.unit:centimeters", StringComparison.Ordinal)) return DisplayUnitType.DUT_CENTIMETERS;
            if (id.StartsWith("autodesk.unit.unit:millimeters", StringComparison.Ordinal)) return DisplayUnitType.DUT_MILLIMETERS;
            return DisplayUnitType.DUT_UNDEFINED;
        }
    }
}
