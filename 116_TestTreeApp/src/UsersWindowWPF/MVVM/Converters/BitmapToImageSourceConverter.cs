/*
 * A one-way WPF binding converter that turns a System.Drawing Bitmap into a WPF BitmapSource. It
 * reads the pixels directly through LockBits.
 */
using System;
using System.Text;

using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Globalization;

using System.Drawing;
using System.Drawing.Imaging;

namespace TestTreeApp.UsersWindowWPF.MVVM.Converters
{
    public class BitmapToImageSourceConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Bitmap b = value as Bitmap;

            if (b == null) 
            { 
                // A null value, or one that is not a Bitmap, throws instead of giving an empty
                // image.
                throw new ArgumentNullException("Bitmap is not correct image!"); 
            } 

            BitmapData bmpData = null;
            Rectangle bmpRect = new Rectangle(0, 0, b.Width, b.Height);

            // The pixels are locked as 32bpp ARGB. In memory that layout is stored in BGRA byte
            // order, which matches PixelFormats.Bgra32 below.
            bmpData = b.LockBits(bmpRect, ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            try
            {
                // The buffer holds four bytes per pixel. Example: a 10×5 bitmap gives 200 bytes,
                // and since a 32bpp row needs no padding, the stride is 40.
                int bytes = bmpRect.Width * bmpRect.Height * 4;
                return BitmapSource.Create(b.Width, b.Height, b.HorizontalResolution, b.VerticalResolution, PixelFormats.Bgra32, null, bmpData.Scan0, bytes, bmpData.Stride);
            }
            finally
            {
                // The lock is released in finally, so the bitmap is unlocked even if
                // BitmapSource.Create throws.
                b.UnlockBits(bmpData); 
            }
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
