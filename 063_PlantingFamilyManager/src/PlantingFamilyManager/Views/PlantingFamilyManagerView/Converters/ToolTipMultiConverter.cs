/*
 * A WPF multi-binding converter that builds tooltip text from a type name and a type mark.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.Converters
{
    public class ToolTipMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType,
                             object parameter, System.Globalization.CultureInfo culture)
        {
            // An unset first binding gives an empty tooltip instead of partial text.
            if (values[0] == DependencyProperty.UnsetValue)
                return string.Empty;

            string typeName = values[0] as string;
            string typeMark = values[1] as string;

            // For example, "Pine" and "P1" give "Pine [P1"; a null part adds nothing.
            return typeName + " [" + typeMark;
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
                                   object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
