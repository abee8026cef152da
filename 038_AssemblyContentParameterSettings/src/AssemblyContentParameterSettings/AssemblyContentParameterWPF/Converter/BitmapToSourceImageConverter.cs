/*
 * Converts a GDI+ Bitmap coming from a WPF binding into a WPF BitmapSource for display. Convert
 * locks the bitmap's pixels as 32-bit ARGB and builds a Bgra32 BitmapSource of the same size and
 * DPI from that locked buffer. It unlocks the pixels in a finally block, and conversion back to a
 * Bitmap is not supported.
 */
using System;
using System.Drawing.Imaging;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BitmapPalette = System.Windows.Media.Imaging.BitmapPalette;
using PixelFormat = System.Windows.Media.PixelFormat;
using PixelFormats = System.Windows.Media.PixelFormats;
using Rectangle = System.Drawing.Rectangle;

namespace AssemblyContentParameterSettings.AssemblyContentParameterWPF.Converter
{
    /// <summary>
    /// Convors Bitmap to BitmapSourceImage
    /// </summary>
    public class BitmapToSourceImageConverter : IValueConverter
    {
        /// <inheritdoc/>
        public BitmapToSourceImageConverter() { }
        /// <inheritdoc/>
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a Bitmap, null included, ends in ArgumentNullException.
            if (value is not System.Drawing.Bitmap source)
                throw new ArgumentNullException(nameof(value));
            BitmapData data;
            var rect = new Rectangle(0, 0, source.Width, source.Height);
            // Requesting Format32bppArgb gives four bytes per pixel whatever the bitmap's own
            // format, stored in memory as B, G, R, A, which is why Bgra32 is passed to Create
            // below.
            data = source.LockBits(rect, ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            BitmapSource bitmap;
            try
            {
                // Buffer length in bytes, four per pixel: a 100 by 50 bitmap gives 100 * 50 * 4 =
                // 20000.
                var size = rect.Width * rect.Height * 4;
                bitmap = BitmapSource.Create(
                    source.Width,
                    source.Height,
                    source.HorizontalResolution,
                    source.VerticalResolution,
                    PixelFormats.Bgra32,
                    null,
                    data.Scan0,
                    size,
                    data.Stride);
            }
            finally
            {
                // Runs even if Create throws, so the Bitmap is never left locked.
                source.UnlockBits(data);
            }
            return bitmap;
        }
        /// <inheritdoc/>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
