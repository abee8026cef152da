/*
 * Turns a bound int into a fixed pixel grid length, falling back to one star for non-int values
 * such as null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls.Converters
{
    public class IntToGridLengthConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int intValue)
            {
                return new GridLength(intValue, GridUnitType.Pixel);
            }
            else
            {
                // Any non-int value, including a double or null, takes this branch.
                return new GridLength(1, GridUnitType.Star);
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
