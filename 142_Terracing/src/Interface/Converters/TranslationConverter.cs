/*
 * Turns the binding's string parameter into display text, trying MLService.Translate first and
 * falling back to the lang resource entry. The bound value is ignored, and converting back is
 * unsupported.
 */
using System;
using System.Text;
using System.Windows.Data;
using Terracing.Common;

namespace Terracing.Interface.Converters
{
    public class TranslationConverter : IValueConverter
    {
        public object Convert ( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            if (parameter is string text)
            {
                string translation = MLService.Translate(text);
                return translation?? Properties.lang.ResourceManager.GetString(text);
            }

            // A parameter that is not a string yields an empty string rather than null.
            return string.Empty;
        }

        public object ConvertBack ( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            throw new NotSupportedException();
        }
    }
}
