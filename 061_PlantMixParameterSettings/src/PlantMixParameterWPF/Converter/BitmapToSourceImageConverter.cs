/*
 * WPF value converter that turns a System.Drawing Bitmap into a WPF BitmapSource for one-way
 * bindings by copying pixels from a locked 32-bit ARGB buffer.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PlantMixParameterSettings.PlantMixParameterWPF.Converter
{
    public class BitmapToSourceImageConverter : IValueConverter
    {
        #region IValueConvertor Implementations
        /// <summary>
        /// Throws ArgumentNullException for null or any non-Bitmap value. Locking as
        /// Format32bppArgb yields 4 bytes per pixel stored in B, G, R, A order, which matches
        /// Bgra32.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Bitmap bitmap = value as Bitmap;

            if (bitmap == null)
                throw new ArgumentNullException(PlantmixingResources.FType671);

            BitmapData bitmapData;
            object checkClos;

            Rectangle rectangle =
                new Rectangle(0, 0, bitmap.Width, bitmap.Height);

            bitmapData =
                bitmap.LockBits(rectangle,
                                ImageLockMode.ReadWrite,
                                System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                // Four bytes per pixel: a 10 by 20 bitmap gives 800 bytes. With 32-bit pixels the
                // stride has no padding, so this equals stride times height.
                int length = rectangle.Width * rectangle.Height * 4;

                checkClos =
                     BitmapSource.Create(bitmap.Width,
                                          bitmap.Height,
                                          bitmap.HorizontalResolution,
                                          bitmap.VerticalResolution,
                                          PixelFormats.Bgra32,
                                          null,
                                          bitmapData.Scan0,
                                          length,
                                          bitmapData.Stride);
            }
            finally
            {
                // BitmapSource.Create copies the pixels, so unlocking afterwards is fine; finally
                // also unlocks when Create throws.
                bitmap.UnlockBits(bitmapData);
            }
            return checkClos;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter,
                                           CultureInfo culture)
        {
            // No reverse conversion exists, so bindings using this converter must be one-way.
            throw new NotSupportedException();
        }

        #endregion
    }
}
