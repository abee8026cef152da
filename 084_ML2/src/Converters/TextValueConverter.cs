/*
 * A WPF one-way value converter that ignores the bound value and builds display text from the
 * converter parameter string alone. A parameter containing "Material" is reduced to dotted
 * segments joined by spaces, one containing "SuperComment" has its part before the first '^'
 * decoded and upper-cased, and any other string is decoded whole.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Converters
{
    internal sealed class TextValueConverter : IValueConverter
    {
        public TextValueConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-string parameter ends up as an empty string, whatever the bound value
            // is.
            string valueString = parameter as string;
            string text;
            if (valueString != null)
            {
                if (valueString.Contains("Material"))
                {
                    // Each '|'-separated part must contain '#' and then '.', or indexing [1]
                    // throws; for example "w#Mat.Material|q#Mat.Wood" gives "Mat.Material" and
                    // "Mat.Wood" here.
                    string[] array = valueString.Split('|').Select((string s) => s.Split('#')[1]).ToArray();
                    // Index 1 takes only the segment between the first and second dot, so the
                    // example above becomes "Material Wood".
                    string[] array2 = array.Select((string s) => s.Split('.')[1]).ToArray();
                    text = string.Join(" ", array2);
                    return text;
                }
                else if (valueString.Contains("SuperComment"))
                {
                    // Text after the first '^' is dropped before decoding, and the invariant
                    // culture is used for upper-casing, not the converter's culture argument.
                    text = StringDecoder.Decode(valueString.Split('^').First()).ToUpperInvariant();
                    return text;
                }

                text = StringDecoder.Decode(valueString);
                return text;
            }

            text = string.Empty;
            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back always yields an empty string, so a two-way binding cannot write
            // anything meaningful to its source.
            object obj = string.Empty;
            return obj;
        }
    }
}
