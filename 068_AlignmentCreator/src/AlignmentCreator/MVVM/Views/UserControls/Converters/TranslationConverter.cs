/*
 * Ignores the bound value and returns text for the key passed as the converter parameter. It looks
 * the key up through LocalizationHelper first and falls back to Properties.lang's resources when
 * that gives null.
 */
using System.Windows;
using System.Windows.Data;
using System;

namespace AlignmentCreator.MVVM.Views.UserControls.Converters
{
    public class TranslationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var parameterString = parameter as string;

            object text;

            if (parameterString != null)
            {
                var translation = LocalizationHelper.TranslateString(parameterString);

                if (translation == null)
                {
                    // If the key is found in neither place, ResourceManager.GetString returns
                    // null, and the binding receives null.
                    text = Properties.lang.ResourceManager.GetString(parameterString);
                }
                else
                {
                    text = translation;
                }
            }
            else
            {
                // A missing or non-string parameter yields an empty string.
                text = String.Empty;
            }

            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
