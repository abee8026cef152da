/*
 * Returns true when the bound BuiltInParameter is the created or demolished phase, selecting the
 * phase editor in the UI.
 */
using Autodesk.Revit.DB;

using System;
using System.Globalization;
using System.Windows.Data;

namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls.Converters
{
    public class IsPhaseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Value must be a boxed BuiltInParameter or its underlying int; null or another type
            // throws.
            return (BuiltInParameter)value == BuiltInParameter.PHASE_CREATED || (BuiltInParameter)value == BuiltInParameter.PHASE_DEMOLISHED;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
