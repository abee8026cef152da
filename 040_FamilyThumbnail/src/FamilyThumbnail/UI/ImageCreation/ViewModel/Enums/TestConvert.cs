/*
 * Pass-through IValueConverter that returns the value unchanged in both directions, ignoring the
 * target type, parameter and culture.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace FamilyThumbnail.UI.ImageCreation.ViewModel.Enums
{


    public class TestConvert : IValueConverter
    {


        public TestConvert()
        {
         
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
          
       
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
           
            return value;
           

           
        }



    }
}
