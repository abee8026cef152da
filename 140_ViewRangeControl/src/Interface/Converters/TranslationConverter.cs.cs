using ViewRangeControl.Common;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ViewRangeControl.Interface.Converters
{
    public class TranslationConverter : IValueConverter
    {

        /// <summary>
        /// Falls back to the embedded resource strings when the translation service returns null
        /// for the key; with no key the result is an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Gets the key from the parameter passed in the xaml binding
            String key = parameter as String;

            // Uses our utility class to get the translated string
            if (key != null) return MLService.Translate(key) == null ? Properties.lang.ResourceManager.GetString(key) : MLService.Translate(key);
            else return string.Empty;
        }

        /// <summary>
        /// The bindings only read text, so converting back is not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
