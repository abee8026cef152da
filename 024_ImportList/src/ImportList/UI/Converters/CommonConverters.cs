/*
 * Converts a System.Drawing Bitmap into a WPF ImageSource by handing its locked pixel memory to
 * BitmapSource.Create.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ImportList.UI.Converters;

public static class CommonConverters
{
    public static ImageSource ImageConverterFromResource(Bitmap value)
    {
        if (value == null)
            return null;

        var img = value as Bitmap;
        if (img == null)
            throw new ArgumentNullException(StringLookup.Get(98260204));

        // Locking as 32bpp ARGB gives B, G, R, A bytes in memory, which matches the Bgra32 format
        // used below.
        var bmpdata = img.LockBits(
            new Rectangle(0, 0, img.Width, img.Height),
            ImageLockMode.ReadWrite,
            System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        try
        {
            var fmt = PixelFormats.Bgra32;
            var rect = new Rectangle(0, 0, img.Width, img.Height);

            // Four bytes per pixel, so a 16 by 16 image gives 1024 bytes.
            var size = rect.Width * rect.Height * 4;
            return BitmapSource.Create(img.Width, img.Height,
                img.HorizontalResolution, img.VerticalResolution,
                fmt, null, bmpdata.Scan0, size, bmpdata.Stride);
        }
        finally
        {
            // Runs even if Create throws, so the lock is always released.
            img.UnlockBits(bmpdata);
        }}
}
