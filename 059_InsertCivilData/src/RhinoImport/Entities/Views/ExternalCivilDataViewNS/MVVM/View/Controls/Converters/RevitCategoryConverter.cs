/*
 * Shows a category as its ToString text and, when the selection is written back, turns the chosen
 * CategoryInstance into its Name string.
 */
using Autodesk.Revit.DB;

using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;

using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls.Converters
{
    public class RevitCategoryConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value makes ToString throw.
            var revitObject = value.ToString();
            return revitObject;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws unless the UI writes back a CategoryInstance.
            var revitObject = ((CategoryInstance)value).Name;
            return revitObject;
        }
    }
}
