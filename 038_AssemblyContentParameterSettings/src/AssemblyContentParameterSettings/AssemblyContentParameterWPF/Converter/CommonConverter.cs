/*
 * Static helper with the same Bitmap to BitmapSource logic as the binding converter, for code that
 * holds a Bitmap directly. It locks the pixels as 32-bit ARGB and builds a Bgra32 BitmapSource
 * with the bitmap's size and DPI from the locked buffer. It unlocks in a finally block and returns
 * the result as an ImageSource.
 */
using System;
using System.Drawing.Imaging;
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
    public static class CommonConverter
    {
        /// <summary>
        /// Method for Bitmap>BitmapSourceImage convertion
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception> 
        public static ImageSource ImageConverterFromResource(System.Drawing.Bitmap value)
        {
            var source = value;
            BitmapData data;

            // A null bitmap is rejected before any locking takes place.
            if (source == null)
                throw new ArgumentNullException(nameof(value));

            var rect = new Rectangle(0, 0, source.Width, source.Height);
            // Format32bppArgb memory is laid out B, G, R, A per pixel, matching the Bgra32 format
            // passed to Create.
            data = source.LockBits(rect, ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            BitmapSource bitmap;
            try
            {
                // Four bytes per pixel: a 16 by 16 icon gives 16 * 16 * 4 = 1024 bytes.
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
                // Unlocking in finally leaves the Bitmap usable even when Create throws.
                source.UnlockBits(data);
            }
            return bitmap;
        }
    }
}
