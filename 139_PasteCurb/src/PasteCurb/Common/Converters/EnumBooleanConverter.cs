/*
 * Maps an enum-valued binding to a bool, so that each radio button can stand for the single enum
 * member named in its converter parameter. Convert reports whether the bound value equals that
 * member. ConvertBack turns a checked button back into the member.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PasteCurb.Common.Converters
{
    public class EnumBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string paramString = parameter as string;
            if (paramString == null) return DependencyProperty.UnsetValue;
            // A value that is not a defined member gives UnsetValue instead of a comparison.
            if (!Enum.IsDefined(value.GetType(), value)) return DependencyProperty.UnsetValue;
            // Enum.Parse throws if the parameter is not a member name of the value's enum type.
            return Enum.Parse(value.GetType(), paramString).Equals(value);
        }

        /// <summary>
        /// Returns the enum named by the parameter for a checked button; an unchecked button
        /// writes nothing.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string paramString = parameter as string;
            if (paramString == null) return DependencyProperty.UnsetValue;
            if (!true.Equals(value)) return Binding.DoNothing;
            return Enum.Parse(targetType, paramString);
        }
    }
}
