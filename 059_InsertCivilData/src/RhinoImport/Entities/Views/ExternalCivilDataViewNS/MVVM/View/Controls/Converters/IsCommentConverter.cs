/*
 * Returns true when the bound BuiltInParameter is the instance comments parameter, for templates
 * that show a comment editor.
 */
using Autodesk.Revit.DB;

using System;
using System.Globalization;
using System.Windows.Data;

namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls.Converters
{
    public class IsCommentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value or one that is not a boxed BuiltInParameter or its underlying int makes
            // the unboxing cast throw.
            return (BuiltInParameter)value == BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
