/*
 * WPF converter that turns its binding parameter, not the bound value, into label text. A string
 * parameter is checked against two pooled markers. With the first, it is split on '|' and each
 * part is normalized, formatted and rejoined with a pooled separator. With the second, only the
 * text before the first '^' is translated and upper-cased; otherwise the whole string is
 * translated. Converting back always yields an empty string.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace ValueConverters
{
    internal sealed partial class LabelFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = parameter as string;
            object result;
            if (text != null)
            {
                if (text.Contains(StringPool.nr(-70376174)))
                {
                    var parts = text.Split('|').Select(NormalizePart).ToArray();
                    var formattedParts = parts.Select(FormatPart).ToArray();
                    result = string.Join(StringPool.nr(-70376182), formattedParts);
                }
                else if (text.Contains(StringPool.nr(-70376132)))
                {
                    result = Localizer.Translate(text.Split('^').First()).ToUpperInvariant();
                }
                else
                {
                    result = Localizer.Translate(text);
                }
            }
            else
            {
                // A missing or non-string parameter gives an empty label.
                result = string.Empty;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Empty;
        }
    }
}
