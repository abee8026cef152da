/*
 * Yields true for a null or empty string, so bindings can show or hide parts when text is absent.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls.Converters
{
    public class IsNullOrEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as cast turns any non-string value into null, which also gives true.
            return string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
