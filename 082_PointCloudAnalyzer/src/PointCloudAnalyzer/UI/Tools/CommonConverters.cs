/*
 * Copies a GDI+ bitmap into a WPF BitmapSource. It locks the pixels as 32-bit ARGB and passes that
 * buffer to BitmapSource.Create, which copies it, so the lock can be released in finally.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace PointCloudAnalyzer.UI.Tools
{
    public static class CommonConverters
    {
        public static ImageSource ImageConverterFromResource(System.Drawing.Bitmap value)
        {
            var bitmap = value;
            if (bitmap == null)
            {
                throw new System.ArgumentNullException("bitmap");
            }

            var bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                System.Drawing.Imaging.ImageLockMode.ReadWrite,
                System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            try
            {
                // Four bytes per pixel, so a 16×16 image gives 1024 bytes.
                var size = (bitmapData.Width * bitmapData.Height) * 4;

                // In memory, Format32bppArgb stores each pixel's bytes as B, G, R, A, which is why
                // the WPF format given is Bgra32.
                return System.Windows.Media.Imaging.BitmapSource.Create(
                    bitmap.Width,
                    bitmap.Height,
                    bitmap.HorizontalResolution,
                    bitmap.VerticalResolution,
                    System.Windows.Media.PixelFormats.Bgra32,
                    null,
                    bitmapData.Scan0,
                    size,
                    bitmapData.Stride);
            }
            finally
            {
                bitmap.UnlockBits(bitmapData);
            }
        }
    }
}
