/*
 * Returns true when the bound BuiltInParameter is the element workset parameter, selecting the
 * workset editor.
 */
using Autodesk.Revit.DB;

using System;
using System.Globalization;
using System.Windows.Data;

namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls.Converters
{
    public class IsWorksetConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Value must be a boxed BuiltInParameter or its underlying int; null or another type
            // throws.
            return (BuiltInParameter)value == BuiltInParameter.ELEM_PARTITION_PARAM;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
