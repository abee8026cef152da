using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Size = System.Drawing.Size;

// ReSharper disable InconsistentNaming
#nullable enable
namespace ImportList.UI.Converters
{
    /// <summary>
    /// A collection of instantiable common converters.
    /// </summary>
    public static class CommonConverters
    {
        /// <summary>
        /// Converts a <see cref="Bitmap"/> instance to a resource.
        /// </summary>
        /// <param name="value">A valid instance of the <see cref="Bitmap"/> class.</param>
        /// <returns>The instance of the <see cref="ImageSource"/> class.</returns>
        public static ImageSource? ImageConverterFromResource(Bitmap? value)
        {
            if (value is null)
            {
                return null;
            }

            Bitmap image = value;
            if (image == null)
            {
                throw new ArgumentNullException("bitmap");
            }

            // Locking as Format32bppArgb makes the buffer 4 bytes per pixel whatever the source
            // format. The ARGB layout is stored as B, G, R, A in memory, which matches Bgra32
            // below.
            BitmapData bitmapData = image.LockBits(new System.Drawing.Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            ImageSource bitmapSource;
            try
            {
                System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(0, 0, image.Width, image.Height);
                // This is the total buffer size in bytes, 4 per pixel. For example, a 16×16 image
                // gives 16 * 16 * 4 = 1024.
                int channel = rectangle.Width * rectangle.Height * 4;

                bitmapSource = BitmapSource.Create(image.Width, image.Height, image.HorizontalResolution, image.VerticalResolution, PixelFormats.Bgra32, null, bitmapData.Scan0, channel, bitmapData.Stride);
            }
            finally
            {
                // BitmapSource.Create copies the pixels, so unlocking in finally afterwards is
                // valid. Unlocking also happens if Create throws.
                image.UnlockBits(bitmapData);
            }

            return bitmapSource;
        }
    }
}
