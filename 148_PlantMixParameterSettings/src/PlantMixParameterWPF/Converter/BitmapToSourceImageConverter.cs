/*
 * Lets WPF bindings show a System.Drawing.Bitmap by copying its locked pixel buffer into a new
 * BitmapSource; the reverse direction throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Controls;

namespace PlantMixParameterSettings.PlantMixParameterWPF.Converter
{
    /// <summary>
    /// Converter class for BitmapToSourceImage
    /// </summary>
    public class BitmapToSourceImageConverter : IValueConverter
    {
        /// <summary>
        /// Convert bitmap to source converter
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        object IValueConverter.Convert(object value, Type targetType, object parameter,
                                        CultureInfo culture)
        {
            // Any value that is not a Bitmap, null included, ends in the ArgumentNullException
            // below.
            if (value is System.Drawing.Bitmap bm)
            {
                System.Drawing.Imaging.BitmapData bmpData;
                Rectangle r = new Rectangle(0, 0, bm.Width, bm.Height);
                // LockBits in Format32bppArgb yields bytes in blue, green, red, alpha order in
                // memory, which is why the BitmapSource is created as Bgra32; bitmaps stored in
                // other formats are presented in that layout while locked.
                bmpData = bm.LockBits(r, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                try
                {
                    // Four bytes per pixel; a 16 by 16 bitmap needs 16 * 16 * 4 = 1024 bytes,
                    // which equals Stride * Height when the stride is Width * 4.
                    var size = (r.Width * r.Height) * 4;
                    return BitmapSource.Create(bm.Width, bm.Height, bm.HorizontalResolution, bm.VerticalResolution, PixelFormats.Bgra32, null, bmpData.Scan0, size, bmpData.Stride);
                }
                finally
                {
                    // The finally unlocks the bits whether Create returns or throws.
                    bm.UnlockBits(bmpData);
                }
            }
            else
            {
                throw new ArgumentNullException("Image Path is null");
            }
        }

        /// <summary>
        /// Back conversion is not supported
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
