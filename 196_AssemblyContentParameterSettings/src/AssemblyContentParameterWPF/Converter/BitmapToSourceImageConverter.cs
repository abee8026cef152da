/*
 * A one-way WPF binding converter that turns a System.Drawing bitmap into a WPF BitmapSource.
 * Convert locks the bitmap's pixels as 32-bit ARGB and builds a Bgra32 BitmapSource from the
 * locked memory. It unlocks the pixels in a finally block. ConvertBack always throws
 * NotSupportedException.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging; // Добавляем для стандартных функций

namespace AssemblyContentParameterSettings.AssemblyContentParameterWPF.Converter
{
    public class BitmapToSourceImageConverter : IValueConverter
    {
        /// <summary>
        /// Converts a bitmap to a WPF image source using standard methods.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The "as" cast turns any value that is not a Bitmap, null included, into null, which
            // raises ArgumentNullException.
            var bitmap = value as System.Drawing.Bitmap;
            if (bitmap == null)
            {
                throw new ArgumentNullException("Источник");
            }
            // Requesting Format32bppArgb gives 4 bytes per pixel whatever the stored format, which
            // is what the Bgra32 format and the ×4 buffer size below rely on.
            var bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), 
                ImageLockMode.ReadWrite, 
                System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                // For example, a 100×50 image gives 20000 bytes, which equals stride×height when
                // the stride is 400.
                var bufferSize = bitmapData.Width * bitmapData.Height * 4;
                var source = BitmapSource.Create(bitmap.Width, bitmap.Height, bitmap.HorizontalResolution, bitmap.VerticalResolution, PixelFormats.Bgra32, null, bitmapData.Scan0, bufferSize, bitmapData.Stride);
                return source;
            }
            finally
            {
                // The pixels are unlocked even when BitmapSource.Create throws.
                bitmap.UnlockBits(bitmapData);
            }
        }
        
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
