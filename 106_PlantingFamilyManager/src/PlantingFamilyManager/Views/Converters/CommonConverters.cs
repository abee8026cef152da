/*
 * Converts a GDI+ Bitmap into a WPF ImageSource by locking its pixels as 32-bit ARGB and building
 * a BitmapSource from that memory.
 */
using System;
using System.Drawing.Imaging;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PlantingFamilyManager.Views.Converters
{
    public static class CommonConverters
    {
        public static ImageSource ImageConverterFromResource(this System.Drawing.Bitmap value)
        {
            // A null input yields a null image instead of an exception.
            if (value is null)
            {
                return null;
            }

            var bitmap = value;
            if (bitmap == null)
            {
                throw new ArgumentNullException("bitmap");
            }

            var rect = new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height);
            // Asking for Format32bppArgb lays the bytes out as blue, green, red, alpha in memory,
            // which is the order WPF's Bgra32 expects.
            var bitmapData = bitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                // Four bytes per pixel, so a 16×16 bitmap gives 1024 bytes.
                int size = rect.Width * rect.Height * 4;
                return BitmapSource.Create(bitmap.Width, bitmap.Height, bitmap.HorizontalResolution, bitmap.VerticalResolution, PixelFormats.Bgra32, null, bitmapData.Scan0, size, bitmapData.Stride);
            }
            finally
            {
                // Unlocking in finally releases the bits even when Create throws.
                bitmap.UnlockBits(bitmapData);
            }
        }
    }
}
