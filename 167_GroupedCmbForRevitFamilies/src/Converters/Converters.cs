using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GroupedCmbForRevitFamilies.Converters
{
    public static class Converters
    {
        /// <summary>
        /// Turns a type's preview bitmap into an image the drop-down can show; the pixels are copied as 32-bit BGRA.
        /// </summary>
        public static ImageSource ImageConverterFromResource(Bitmap value)
        {
            var rect = new Rectangle(0, 0, value.Width, value.Height);
            BitmapData data = value.LockBits(rect, ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                return BitmapSource.Create(value.Width, value.Height, value.HorizontalResolution, value.VerticalResolution,
                    PixelFormats.Bgra32, null, data.Scan0, data.Stride * rect.Height, data.Stride);
            }
            finally
            {
                value.UnlockBits(data);
            }
        }
    }
}
