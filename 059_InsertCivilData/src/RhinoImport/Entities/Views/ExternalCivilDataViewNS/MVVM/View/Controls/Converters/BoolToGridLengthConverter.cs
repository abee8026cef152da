/*
 * Sizes a grid row or column from a bound collection of LayerElement: 14 pixels when it has items,
 * zero when empty, and one star (fill remaining space) for any other value, including null.
 */
using Autodesk.Revit.DB;

using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;


namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls.Converters
{
    public class BoolToGridLengthConverter : IValueConverter
    { 
      
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var AnyTreeItems = value as ObservableCollection<LayerElement>;
            if (AnyTreeItems != null)
            {

                if (AnyTreeItems.Any())
                {
                    return new GridLength(14, GridUnitType.Pixel);
                }
                else
                {
                    return new GridLength(0, GridUnitType.Pixel);
                }
            }
           else return new GridLength(1, GridUnitType.Star);

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; a two-way binding would throw here.
            throw new NotImplementedException();
        }
    }
}
