/*
 * WPF value converter that shows a bound GDI+ bitmap as an image source, falling back to a bitmap
 * passed as the converter parameter.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace AI.RevitFloorIsogypsumGenerator.Views.Converters
{
    public class BitmapToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        
        { 
            if (value is Bitmap image)
            {
                return
                    image == null
                    ? null : BitmapSourceConverter.ConvertFromImage(image);
            }

            // Reached when the bound value is not a Bitmap, null included; the parameter then
            // serves as the default image.
            if (parameter is Bitmap defaultImage)
            { 
                return BitmapSourceConverter.ConvertFromImage(defaultImage);
    }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
