/*
 * Combines two multi-binding inputs. The result is true when the first is true or the second
 * equals MainMode.EditSketch.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.ConvertersNS
{
    public class MultiBooleanConverterForEditSketch : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any count other than exactly two gives false.
            if (values.Length != 2)
                return false;

            // The as conversions give null for inputs of another type, such as UnsetValue, and a
            // null side counts as false.
            var isSketchMode = values[0] as bool?;
            var mainMode = values[1] as MainMode?;
            
            // The inputs {false, EditSketch} give true, and {false, null} give false.
            return (isSketchMode.HasValue && isSketchMode.Value) || (mainMode.HasValue && mainMode == MainMode.EditSketch);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
