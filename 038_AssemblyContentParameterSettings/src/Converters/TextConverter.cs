/*
 * A WPF value converter that builds display text from the binding parameter, not the bound value.
 * It converts '|'-separated parts piece by piece, upper-cases the translation of marked text, or
 * translates plain text, and conversion back yields an empty string.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using AssemblyContentParameterSettings;

namespace Converters
{
    using Localizer = AssemblyContentParameterSettings.Localizer; // inside the namespace: the global Localizer (111's) is in the build too

    internal sealed partial class TextConverter : IValueConverter
    {
        public TextConverter() { }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string _text = parameter as string;
            object _result;
            // A missing or non-string parameter gives an empty string, so the bound control shows
            // nothing instead of failing.
            if (_text != null)
            {
                if (_text.Contains(MultiLanSentences.YPXUP3I))
                {
                    // Each '|' part goes through FirstStep and then SecondStep. For example, "a|b"
                    // gives two converted parts joined by "<separator>".
                    string[] _parts = _text.Split(new char[] { '|' }).Select(FirstStep).ToArray();
                    string[] _converted = _parts.Select(SecondStep).ToArray();
                    _result = string.Join("<separator>", _converted);
                }
                else if (_text.Contains("<marker>"))
                {
                    // Only the text before the first '^' is translated. Split always returns at
                    // least one element, so First() cannot throw, and text without '^' is
                    // translated whole.
                    _result = Localizer.Translate(_text.Split(new char[] { '^' }).First()).ToUpperInvariant();
                }
                else
                {
                    _result = Localizer.Translate(_text);
                }
            }
            else
            {
                _result = string.Empty;
            }
            return _result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object _result = string.Empty;
            return _result;
        }
    }
}
