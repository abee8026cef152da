/*
 * Binds a group of radio buttons to one enum property. Each button passes a member name as its
 * ConverterParameter. Convert reports whether the bound value equals that member, and ConvertBack
 * turns the checked button back into that member.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.ViewModel
{
    public class EnumBooleanConverter : IValueConverter
    {
        #region Methods

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string parameterString = parameter as string;
            if (parameterString == null)
                return DependencyProperty.UnsetValue;

            // A value outside the enum's defined members gives UnsetValue instead of a true or
            // false comparison.
            if (Enum.IsDefined(value.GetType(), value) == false)
                return DependencyProperty.UnsetValue;

            // Enum.Parse throws if the parameter names no member of the value's enum type.
            object parameterValue = Enum.Parse(value.GetType(), parameterString);

            return parameterValue.Equals(value);
        }

        /// <summary>
        /// Returns the member named by the parameter when the incoming bool is true; a false from
        /// an unchecked button writes nothing back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string parameterString = parameter as string;
            if (parameterString == null)
                return DependencyProperty.UnsetValue;

            if (!true.Equals(value))
                return Binding.DoNothing;

            return Enum.Parse(targetType, parameterString);
        }

        #endregion
    }
}
