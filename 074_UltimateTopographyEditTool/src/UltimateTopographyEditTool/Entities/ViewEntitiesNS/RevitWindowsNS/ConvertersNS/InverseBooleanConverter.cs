/*
 * One-way WPF converter that negates a bool for bindings whose target is a bool property.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.ConvertersNS
{
    [ValueConversion(typeof(bool), typeof(bool))]
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only bool targets are accepted; any other target type throws.
            if (targetType != typeof(bool))
                throw new InvalidOperationException("The target must be a boolean");

            return !(bool)value;
        }

        /// <summary>
        /// Conversion back is not supported, so use it only in one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
