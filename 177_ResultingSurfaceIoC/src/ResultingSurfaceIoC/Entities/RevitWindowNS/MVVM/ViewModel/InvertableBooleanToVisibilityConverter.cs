/*
 * Maps a bool to Visibility for one-way bindings. The ConverterParameter string "Normal" or
 * "Inverted" chooses whether true or false means Visible, and the other state gives Hidden, so the
 * element keeps its layout space.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.ViewModel
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class InvertableBooleanToVisibilityConverter : IValueConverter
    {
        #region Methods

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool boolValue = (bool)value;
            // The parameter must be a string naming a Parameters member, or Enum.Parse throws.
            var direction = (Parameters)Enum.Parse(typeof(Parameters),(string)parameter);
            if (direction == Parameters.Inverted)
                return !boolValue ? Visibility.Visible : Visibility.Hidden;
            else
                return boolValue ? Visibility.Visible : Visibility.Hidden; ;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        enum Parameters
        {
            Normal, Inverted
        }

        #endregion
    }
}
