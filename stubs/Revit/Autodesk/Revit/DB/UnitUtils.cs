// Stand-in for the host (Revit API): converts values between the internal units (feet, slopes as rise over run, angles in radians) and the length, slope and angle units.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class UnitUtils
    {
        private static readonly Dictionary<DisplayUnitType, double> PerFoot = new Dictionary<DisplayUnitType, double>
        {
            [DisplayUnitType.DUT_DECIMAL_FEET] = 1,
            [DisplayUnitType.DUT_METERS] = 0.3048,
            [DisplayUnitType.DUT_CENTIMETERS] = 30.48,
            [DisplayUnitType.DUT_MILLIMETERS] = 304.8,
            [DisplayUnitType.DUT_DECIMETERS] = 3.048,
            [DisplayUnitType.DUT_DECIMAL_INCHES] = 12,
            [DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES] = 1,
            [DisplayUnitType.DUT_FRACTIONAL_INCHES] = 12,
            [DisplayUnitType.DUT_METERS_CENTIMETERS] = 0.3048,
            [DisplayUnitType.DUT_DECIMAL_US_SURVEY_FEET] = 0.3048 * 3937 / 1200
        };

        /// <summary>Stand-in only: each unit id (longer names first, so "meters" does not take "metersCentimeters") with its display unit.</summary>
        private static readonly (ForgeTypeId Unit, DisplayUnitType DisplayUnit)[] UnitIds =
        {
            (UnitTypeId.FeetFractionalInches, DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES), (UnitTypeId.Feet, DisplayUnitType.DUT_DECIMAL_FEET),
            (UnitTypeId.MetersCentimeters, DisplayUnitType.DUT_METERS_CENTIMETERS), (UnitTypeId.Meters, DisplayUnitType.DUT_METERS),
            (UnitTypeId.Centimeters, DisplayUnitType.DUT_CENTIMETERS), (UnitTypeId.Millimeters, DisplayUnitType.DUT_MILLIMETERS),
            (UnitTypeId.Decimeters, DisplayUnitType.DUT_DECIMETERS), (UnitTypeId.Inches, DisplayUnitType.DUT_DECIMAL_INCHES),
            (UnitTypeId.FractionalInches, DisplayUnitType.DUT_FRACTIONAL_INCHES), (UnitTypeId.UsSurveyFeet, DisplayUnitType.DUT_DECIMAL_US_SURVEY_FEET),
            (UnitTypeId.Radians, DisplayUnitType.DUT_RADIANS), (UnitTypeId.SlopeDegrees, DisplayUnitType.DUT_SLOPE_DEGREES)
        };

        public static double Convert(double value, DisplayUnitType currentDisplayUnit, DisplayUnitType desiredDisplayUnit) =>
            ConvertFromInternalUnits(ConvertToInternalUnits(value, currentDisplayUnit), desiredDisplayUnit);

        public static double Convert(double value, ForgeTypeId currentUnitTypeId, ForgeTypeId desiredUnitTypeId) =>
            Convert(value, ToDisplayUnitType(currentUnitTypeId), ToDisplayUnitType(desiredUnitTypeId));

        /// <summary>Lengths scale from feet; a slope (internally rise over run) reads as a percentage or as degrees; an angle (internally radians) reads in radians.</summary>
        public static double ConvertFromInternalUnits(double value, DisplayUnitType displayUnit) =>
            displayUnit == DisplayUnitType.DUT_RADIANS ? value
            : displayUnit == DisplayUnitType.DUT_PERCENTAGE ? value * 100
            : displayUnit == DisplayUnitType.DUT_SLOPE_DEGREES ? Math.Atan(value) * 180 / Math.PI
            : PerFoot.TryGetValue(displayUnit, out double factor) ? value * factor : throw new Autodesk.Revit.Exceptions.ArgumentException("The unit is not a length unit.");

        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => ConvertFromInternalUnits(value, ToDisplayUnitType(unitTypeId));

        public static double ConvertToInternalUnits(double value, DisplayUnitType displayUnit) =>
            displayUnit == DisplayUnitType.DUT_RADIANS ? value
            : displayUnit == DisplayUnitType.DUT_PERCENTAGE ? value / 100
            : displayUnit == DisplayUnitType.DUT_SLOPE_DEGREES ? Math.Tan(value * Math.PI / 180)
            : PerFoot.TryGetValue(displayUnit, out double factor) ? value / factor : throw new Autodesk.Revit.Exceptions.ArgumentException("The unit is not a length unit.");

        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => ConvertToInternalUnits(value, ToDisplayUnitType(unitTypeId));

        /// <summary>Whether the spec's values have units (lengths, areas, angles, slopes ...); numbers, texts and references have none.</summary>
        public static bool IsMeasurableSpec(ForgeTypeId specTypeId) =>
            specTypeId?.TypeId != null && specTypeId.TypeId.StartsWith("autodesk.spec.aec:", StringComparison.Ordinal)
            && !specTypeId.NameEquals(SpecTypeId.Number) && !specTypeId.NameEquals(SpecTypeId.Reference.Material);

        /// <summary>The unit's name in type catalogs: its display unit without the DUT_ prefix.</summary>
        public static string GetTypeCatalogStringForUnit(ForgeTypeId unitTypeId) => ToDisplayUnitType(unitTypeId).ToString().Substring(4);

        /// <summary>Stand-in only: the display unit of a unit id.</summary>
        internal static DisplayUnitType ToDisplayUnitType(ForgeTypeId unitTypeId)
        {
            string id = unitTypeId?.TypeId ?? string.Empty;
            foreach (var pair in UnitIds)
                if (id.StartsWith(pair.Unit.TypeId.Substring(0, pair.Unit.TypeId.LastIndexOf('-')), StringComparison.Ordinal)) return pair.DisplayUnit;
            return DisplayUnitType.DUT_UNDEFINED;
        }

        /// <summary>Stand-in only: the spec of a unit type (length only; the others have none).</summary>
        internal static ForgeTypeId ToSpecTypeId(UnitType unitType) => unitType == UnitType.UT_Length ? SpecTypeId.Length : new ForgeTypeId("UT:" + unitType);

        /// <summary>Stand-in only: the unit id of a display unit.</summary>
        internal static ForgeTypeId ToUnitTypeId(DisplayUnitType displayUnit) => UnitIds.FirstOrDefault(p => p.DisplayUnit == displayUnit).Unit;
    }
}
