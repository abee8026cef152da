/*
 * Combines multi-binding inputs with a logical AND.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.ConvertersNS
{
    public class MultiBooleanConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-bool inputs are ignored. The inputs {true, UnsetValue} give true, and with no
            // bool inputs at all the result is also true.
            return values.OfType<bool>().All(v => v);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
