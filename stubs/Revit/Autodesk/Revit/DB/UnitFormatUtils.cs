// Stand-in for the host (Revit API): formats values in internal units as text in the display units, and parses them back.
using System;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class UnitFormatUtils
    {
        public static string Format(Units units, ForgeTypeId specTypeId, double value, bool forEditing) => Format(units, specTypeId, value, forEditing, null);

        public static string Format(Units units, ForgeTypeId specTypeId, double value, bool forEditing, FormatValueOptions options)
        {
            FormatOptions format = options?.FormatOptions ?? units.GetFormatOptions(specTypeId);
            double accuracy = format.Accuracy > 0 ? format.Accuracy : 1;
            double shown = Math.Round(UnitUtils.ConvertFromInternalUnits(value, format.GetUnitTypeId()) / accuracy) * accuracy;
            int decimals = accuracy >= 1 ? 0 : (int)Math.Ceiling(-Math.Log10(accuracy) - 1e-9);
            string text = shown.ToString("F" + decimals, CultureInfo.InvariantCulture);
            if (units.DecimalSymbol == DecimalSymbol.Comma) text = text.Replace('.', ',');
            string symbol = SymbolTypeId.Text(format.GetSymbolTypeId());
            return symbol.Length == 0 ? text : symbol.Length < 3 && !char.IsLetter(symbol[0]) ? text + symbol : text + " " + symbol;
        }

        public static string Format(Units units, UnitType unitType, double value, bool forEditing, FormatValueOptions options) => Format(units, UnitUtils.ToSpecTypeId(unitType), value, forEditing, options);

        public static string Format(Units units, UnitType unitType, double value, bool maxAccuracy, bool forEditing) => Format(units, UnitUtils.ToSpecTypeId(unitType), value, forEditing);

        public static string Format(Units units, UnitType unitType, double value, bool maxAccuracy, bool forEditing, FormatValueOptions options) => Format(units, UnitUtils.ToSpecTypeId(unitType), value, forEditing, options);

        public static bool TryParse(Units units, ForgeTypeId specTypeId, string stringToParse, out double value) => TryParse(units, specTypeId, stringToParse, null, out value);

        public static bool TryParse(Units units, ForgeTypeId specTypeId, string stringToParse, ValueParsingOptions valueParsingOptions, out double value)
        {
            value = 0;
            FormatOptions format = valueParsingOptions?.GetFormatOptions() ?? units.GetFormatOptions(specTypeId);
            string text = (stringToParse ?? string.Empty).Trim();
            ForgeTypeId unit = format.GetUnitTypeId();
            var suffix = SymbolTypeId.Known.OrderByDescending(k => k.Text.Length).FirstOrDefault(k => text.EndsWith(k.Text, StringComparison.OrdinalIgnoreCase));
            if (suffix.Text != null)
            {
                text = text.Substring(0, text.Length - suffix.Text.Length).Trim();
                unit = suffix.Unit;
            }
            if (units.DecimalSymbol == DecimalSymbol.Comma) text = text.Replace(',', '.');
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number)) return false;
            value = UnitUtils.ConvertToInternalUnits(number, unit);
            return true;
        }

        public static bool TryParse(Units units, UnitType unitType, string stringToParse, out double value) => TryParse(units, UnitUtils.ToSpecTypeId(unitType), stringToParse, out value);
    }
}
