/*
 * Supplies localized text to WPF bindings from the converter parameter, not from the bound value.
 * A parameter containing a bar becomes its trimmed, unquoted parts joined by spaces, with no
 * translation. A caret means the text before the first caret is translated and upper-cased. Any
 * other string is translated as is, and a non-string parameter yields an empty string.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace SoftscapeArea.MultiLang
{
    /// <summary>
    /// Localizes UI elements depend on active user language.
    /// </summary>
    public class MultiLangConverter : IValueConverter
    {
        public MultiLangConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is string str)
            {
                if (str.Contains("|"))
                {
                    // Whitespace is trimmed before quotes, so a parameter such as "Area" | "m2"
                    // becomes Area m2.
                    string[] parameters = str.Split('|').Select(p => p.Trim()).ToArray().Select(p => p.Trim('"')).ToArray(); // Delete wrapping " " marks.
                    return string.Join(" ", parameters);
                }
                else if (str.Contains("^"))
                {
                    // Example: "Cancel^x" translates "Cancel" and returns it upper-cased; anything
                    // after the first caret is dropped.
                    string result = Localizer.Translate(str.Split('^').First());
                    return result.ToUpperInvariant();
                }
                else
                {
                    string result = Localizer.Translate(str);
                    return result;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Conversion back always yields an empty string.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Empty;
        }
    }
}
