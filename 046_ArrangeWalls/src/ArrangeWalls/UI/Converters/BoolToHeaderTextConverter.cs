/*
 * Turns a bool into the localized header text for the length-pattern group: true gives the
 * gbLengthPatternOn text and false gives the Off text. Any non-bool value, including null, falls
 * back to the On text. The conversion works one way only, and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ArrangeWalls.UI.Converters
{
    public class BoolToHeaderTextConverter : IValueConverter
    {
        public BoolToHeaderTextConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool val)
            {
                return val ? LocalizationHelper.Translate("gbLengthPatternOn") : LocalizationHelper.Translate("gbLengthPatternOff");
            }

            return LocalizationHelper.Translate("gbLengthPatternOn");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
