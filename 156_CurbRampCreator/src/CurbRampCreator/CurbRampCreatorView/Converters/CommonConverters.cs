/*
 * Converts a System.Drawing Bitmap into a WPF ImageSource by locking its pixels as 32-bit ARGB and
 * building a BitmapSource straight from the locked memory.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CurbRampCreator.CurbRampCreatorView.Converters
{
    public static class CommonConverters
    {
        public static ImageSource ImageConverterFromResource(Bitmap value)
        {
            return ImageConverter(value);
        }

        private static ImageSource ImageConverter(Bitmap value)
        {
            Bitmap bitmap = value;
            if (bitmap == null)
            {
                // A null bitmap is rejected before LockBits is attempted.
                throw new ArgumentNullException("value");
            }
            // Format32bppArgb stores bytes in memory as blue, green, red, alpha, which is why the
            // pixels are read as PixelFormats.Bgra32.
            BitmapData bitmapData= bitmap.LockBits(
                new Rectangle(0, 0, bitmap.Width, bitmap.Height), 
                ImageLockMode.ReadWrite,
                System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                // Despite its name, this value is passed as the buffer size: width × height × 4
                // bytes, e.g. a 10 × 20 bitmap gives 800. The row stride comes from
                // bitmapData.Stride.
                int stride = (bitmapData.Width * bitmapData.Height) * 4;
                return BitmapSource.Create(bitmap.Width, 
                                            bitmap.Height,
                                            bitmap.HorizontalResolution, 
                                            bitmap.VerticalResolution,
                                            PixelFormats.Bgra32, null, 
                                            bitmapData.Scan0,
                                            stride,
                                            bitmapData.Stride);
            }
            finally
            {
                // Runs whether or not Create throws, so the bitmap is not left locked.
                bitmap.UnlockBits(bitmapData);
            }

        }
    }
}
