using System;
using System.Globalization;
using System.Windows.Data;

namespace PlantMixParameterSettings.PlantMixParameterWPF.Converter
{
    /// <summary>
    /// Converter class for BoolToString
    /// </summary>
    public class BoolToStringConverter : IValueConverter
    {
        /// <summary>
        /// Separator variable used for separating values in 
        /// strings
        /// </summary>
        public char Separator { get; set; } = ';';

        /// <summary>
        /// Convert bool value to string
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object retVal;
            var v = "• ";
            var emptyString = string.Empty;

            // A null or non-bool value throws on this cast.
            bool b = (bool)value;
            // True becomes a bullet and a space; false becomes an empty string.
            if (b == true)
                retVal = v;
            else
                retVal = emptyString;
            return retVal;
        }

        /// <summary>
        /// Convert string to boolean value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var testparam = (string)value;
            // Only the exact bullet string gives true; any other text gives false, and a
            // non-string value throws.
            if (testparam == "• ")
                return true;
            else
                return false;
        }
    }
}
