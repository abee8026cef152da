/*
 * Links a bool to an enum value, such as a radio button to an enum property. ConverterParameter
 * holds a member name. Convert reports whether the bound value equals that member. ConvertBack
 * sends that member only when checked.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.ConvertersNS
{
    public class EnumBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var parameterString = parameter as string;

            if (parameterString == null)
                return DependencyProperty.UnsetValue;

            // The bound value must be a defined member of its enum type. Otherwise the binding
            // receives UnsetValue.
            if (Enum.IsDefined(value.GetType(), value) == false)
                return DependencyProperty.UnsetValue;

            // Parameter "Parcel" with the value TopoElemType.Parcel gives true. A name that is not
            // a member of the enum makes Enum.Parse throw.
            var parameterValue = Enum.Parse(value.GetType(), parameterString);

            return parameterValue.Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var parameterString = parameter as string;

            if (parameterString == null)
                return DependencyProperty.UnsetValue;

            // An unchecked button writes nothing back; only a checked one sends its enum value.
            if (!true.Equals(value))
                return Binding.DoNothing;

            // Parsed against the target type, meaning the bound property's enum.
            return Enum.Parse(targetType, parameterString);
        }
    }
}
