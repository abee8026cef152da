/*
 * Parses a slope typed as a percentage into a ratio, reading input the same way with or without a
 * trailing percent sign. The number is tried in the current culture, then the invariant culture.
 * Thousands separators are refused, so "0.5" is not misread as 5 where '.' groups digits. Only
 * values from 0 to 100 are accepted and divided by 100, so "8 %" or "8" gives 0.08. On failure it
 * returns false with parsed left at 0.
 */
using System;
using System.Globalization;

namespace CurbRampCreator.CurbRampCreatorView.Parsers
{
    public static class UnitParser
    {
        public static bool ParseStringWithPercent(string input, out double parsed)
        {
            parsed = 0;

            if (input.EndsWith("%"))
            {
                var trimmed = input.TrimEnd('%');
                var stringToConvert = trimmed.Trim();
                var cultures = new[]
                {
                    CultureInfo.CurrentCulture,
                    CultureInfo.InvariantCulture
                };

                foreach (var culture in cultures)
                {
                    if (double.TryParse(stringToConvert, NumberStyles.Any & ~NumberStyles.AllowThousands, culture, out var result))
                    {
                        if (result >= 0 && result <= 100)
                        {
                            parsed = result / 100;
                            return true;
                        }
                    }
                }

            }
            else
            {
                var stringToConvert = input.Trim();
                var cultures = new[]
                {
                    CultureInfo.CurrentCulture,
                    CultureInfo.InvariantCulture
                };

                foreach (var culture in cultures)
                {
                    if (double.TryParse(stringToConvert, NumberStyles.Any & ~NumberStyles.AllowThousands, culture, out var result))
                    {
                        if (result >= 0 && result <= 100)
                        {
                            parsed = result / 100;
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
