/*
 * Converts a System.Drawing bitmap into a WPF ImageSource by locking its pixels as 32-bit ARGB and
 * building a BitmapSource over that locked memory. A null bitmap throws ArgumentNullException.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TestTreeApp.Common
{
    public static class Converters
    {
        public static ImageSource ImageConverterFromResource(Bitmap value)
        {
            Bitmap bitmap = value;

            if (bitmap == null)
            {
                throw new ArgumentNullException(StringTable.fc(299043494));
            }

            BitmapData data;
            var rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            // Format32bppArgb puts four bytes per pixel in B, G, R, A memory order, which matches
            // the Bgra32 format passed below.
            data = bitmap.LockBits(rect, ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            ImageSource imageSource;

            try
            {
                // For example, a 10x5 bitmap gives 10*5*4 = 200 bytes.
                int size = rect.Width * rect.Height * 4;
                imageSource = BitmapSource.Create(bitmap.Width, bitmap.Height, bitmap.HorizontalResolution, bitmap.VerticalResolution, PixelFormats.Bgra32, null, data.Scan0, size, data.Stride);
            }
            finally
            {
                // Runs even if Create throws, so the bitmap never stays locked.
                bitmap.UnlockBits(data);
            }

            return imageSource;
        }
    }
}
