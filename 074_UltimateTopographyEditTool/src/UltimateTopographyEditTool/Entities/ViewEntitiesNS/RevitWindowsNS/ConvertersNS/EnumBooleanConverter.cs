using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.ConvertersNS
{
    /// <summary>
    /// ConverterParameter names the enum member, and the result is true when the bound value is
    /// that member.
    /// </summary>
    public class EnumBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(parameter is string parameterString))
                return DependencyProperty.UnsetValue;

            // An undefined value, such as an unnamed combination of flags, gives UnsetValue.
            if (!Enum.IsDefined(value.GetType(), value))
                return DependencyProperty.UnsetValue;

            var parameterValue = Enum.Parse(value.GetType(), parameterString);
            return parameterValue.Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var parameterString = parameter as string;

            // Only a checked button writes its member back; an unchecked one writes nothing, so it
            // cannot overwrite the member just checked in its group.
            if (!true.Equals(value))
                return Binding.DoNothing;

            return parameterString == null ? DependencyProperty.UnsetValue : Enum.Parse(targetType, parameterString);
        }
    }
}
