/*
 * Returns true for any BuiltInParameter other than comments, the two phase parameters and the
 * workset parameter, the cases the sibling converters handle, so plain text editing is the
 * fallback.
 */
using Autodesk.Revit.DB;
using System;
using System.Globalization;
using System.Windows.Data;


namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls.Converters
{
    public class IsTextParameterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Exactly the negation of the comment, phase and workset tests combined, so one of the
            // four editors always matches.
            return (BuiltInParameter)value != BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS && (BuiltInParameter)value != BuiltInParameter.PHASE_CREATED && (BuiltInParameter)value != BuiltInParameter.PHASE_DEMOLISHED && (BuiltInParameter)value != BuiltInParameter.ELEM_PARTITION_PARAM;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
