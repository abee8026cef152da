/*
 * Shows a bool as the localized Yes text or an empty string, and maps that text back to a bool.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PlantMixParameterSettings.PlantMixParameterWPF.Converter
{
    public class BoolToStringConverter : IValueConverter
    {
        public char Separator { get; set; } = ';';
        /// <summary>
        /// Casts value directly, so null or a non-bool value throws.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object retObject;
            {
                var yes = Properties.Resources.Yes;
                string no = string.Empty;
                bool isYes = (bool)value;
                if (isYes)
                    retObject = yes;
                else
                    retObject = no;
            }

            return retObject;
        }

        /// <summary>
        /// Only an exact match with the Yes resource gives true; empty or any other text gives
        /// false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var yesNo = (string)value;
            if (yesNo == Properties.Resources.Yes)
                return true;
            else
                return false;
        }
    }
}
