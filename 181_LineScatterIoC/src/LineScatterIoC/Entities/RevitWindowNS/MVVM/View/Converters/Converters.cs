/*
 * Turns a System.Drawing Bitmap, such as an image from resources, into a WPF ImageSource. It locks
 * the pixels as 32-bit ARGB and builds a BitmapSource from that buffer with the same size and
 * resolution; a null bitmap throws.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LineScatterIoC.Entities.RevitWindowNS.MVVM.View.Converters
{
    /// <summary>
    ///     Предоставляет нетривиальные конвертеры, часть из которых относится к декларативному представлению UI.
    /// </summary>
    public static class Converters
    {
        /// <summary>
        ///     Позволяет конвертировать изображение из ресурсов в <see cref="ImageSource" /> для представления
        ///     в View.
        /// </summary>
        public static ImageSource ImageConverterFromResource(Bitmap value)
        {
            Bitmap bitmap = value;
            if (bitmap == null)
            {
                throw new ArgumentNullException("Input bitmap must not be null.");
            }

            var rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            // Locking as Format32bppArgb lays the bytes out in memory as B, G, R, A, which is the
            // layout PixelFormats.Bgra32 expects.
            BitmapData bitmapData = bitmap.LockBits(rect, ImageLockMode.ReadWrite,
                System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            ImageSource converterFromResource;
            try
            {
                // Four bytes per pixel, so a 16 by 16 image gives 1024 bytes.
                int length = rect.Width * rect.Height * 4;
                converterFromResource = BitmapSource.Create(((Image) bitmap).Width, ((Image) bitmap).Height,
                    ((Image) bitmap).HorizontalResolution, ((Image) bitmap).VerticalResolution, PixelFormats.Bgra32,
                    null,
                    bitmapData.Scan0, length, bitmapData.Stride);
            }
            finally
            {
                (bitmap).UnlockBits(bitmapData);
            }

            return converterFromResource;
        }
    }
}
