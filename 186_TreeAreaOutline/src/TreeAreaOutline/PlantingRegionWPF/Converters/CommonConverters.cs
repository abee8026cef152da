/*
 * Turns a GDI+ Bitmap into a WPF ImageSource. It locks the bitmap's pixels as 32-bit ARGB and
 * copies them into a BitmapSource in Bgra32, which has the same byte order in memory.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TreeAreaOutline.PlantingRegionWPF.Converters
{
    public static class CommonConverters
    {
        public static ImageSource ImageConverterFromResource(Bitmap value)
        {
            var bmp = value;

            if (bmp == null)
            {
                throw new System.ArgumentNullException("bmp");
            }

            var rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
            var bitmapData =
                bmp.LockBits(
                    rect,
                    ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            // Four bytes per pixel, which matches the stride for 32-bit data. A 10 by 20 bitmap
            // gives 800 bytes, the buffer length that Create reads from Scan0.
            var size = (rect.Width * rect.Height) * 4;

            try
            {
                return BitmapSource.Create(
                    bmp.Width, bmp.Height, bmp.HorizontalResolution, bmp.VerticalResolution,
                    PixelFormats.Bgra32, null, bitmapData.Scan0, size, bitmapData.Stride);
            }
            finally
            {
                // The unlock sits in finally so the bitmap is released even if Create throws. The
                // BitmapSource already holds its own copy of the pixels.
                bmp.UnlockBits(bitmapData);
            }
        }
    }
}
