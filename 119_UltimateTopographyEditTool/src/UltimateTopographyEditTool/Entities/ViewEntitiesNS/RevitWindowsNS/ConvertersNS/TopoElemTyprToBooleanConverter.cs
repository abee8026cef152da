/*
 * Convert works like EnumBooleanConverter: it reports whether the bound enum equals the member
 * named in ConverterParameter. ConvertBack ignores the parameter's text and maps a bool straight
 * to one of two TopoElemType members.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.ConvertersNS
{
    public class TopoElemTyprToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var parameterString = parameter as string;

            if (parameterString == null)
                return DependencyProperty.UnsetValue;

            if (Enum.IsDefined(value.GetType(), value) == false)
                return DependencyProperty.UnsetValue;

            var parameterValue = Enum.Parse(value.GetType(), parameterString);

            return parameterValue.Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter only has to be a string; its text is not used here.
            if (!(parameter is string))
                return DependencyProperty.UnsetValue;

            // The cast throws for a value that is not a bool.
            var isRoomBased = (bool)value;

            // True gives Parcel and false gives PlanData, for every parameter string.
            return isRoomBased ? UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.Parcel : UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.PlanData;
        }
    }


   

}
