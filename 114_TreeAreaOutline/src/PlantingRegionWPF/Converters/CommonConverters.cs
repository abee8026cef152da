/*
 * Turns a System.Drawing bitmap into a WPF BitmapSource by locking its pixels as 32-bit ARGB and
 * passing that buffer to BitmapSource.Create; a null bitmap throws ArgumentNullException.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TreeAreaOutline.PlantingRegionWPF.Converters
{
    /// <summary>
    /// The CommonConverters class.
    /// </summary>
    public static class CommonConverters
    {
        /// <summary>
        /// The ImageConverterFromResource method.
        /// </summary>
        /// <param name="value">Source Image.</param>
        /// <returns>ImageSource.</returns>
        public static ImageSource ImageConverterFromResource(Bitmap value)
        {
            Bitmap bitMap = value;

            if (bitMap == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            Rectangle rectangle = new Rectangle(0, 0, bitMap.Width, bitMap.Height);

            // Format32bppArgb lays each pixel out in memory as B, G, R, A bytes, which is why the
            // WPF format given below is Bgra32.
            BitmapData bitMapData = bitMap.LockBits(
                rectangle,
                ImageLockMode.ReadWrite,
                System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            try
            {
                // The buffer size is four bytes per pixel, so a 16 by 16 bitmap gives 1024; the
                // finally block unlocks the bits whether or not Create throws.
                int cnt = rectangle.Width * rectangle.Height * 4;

                return BitmapSource.Create(
                    bitMap.Width,
                    bitMap.Height,
                    bitMap.HorizontalResolution,
                    bitMap.VerticalResolution,
                    PixelFormats.Bgra32,
                    null, bitMapData.Scan0, cnt, bitMapData.Stride);
            }
            finally
            {
                bitMap.UnlockBits(bitMapData);
            }
        }
    }
}
