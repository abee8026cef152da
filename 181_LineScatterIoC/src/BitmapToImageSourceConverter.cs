/*
 * Converts a System.Drawing.Bitmap bound in WPF into a BitmapSource. It locks the pixels as 32-bit
 * ARGB and copies them into a new Bgra32 image. Converting back is not supported.
 */
using System.Globalization;
using System.Windows.Media.Imaging;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class BitmapToImageSourceConverter : System.Windows.Data.IValueConverter
{
    public BitmapToImageSourceConverter() { }
    public object Convert(object f, System.Type t, object x, CultureInfo y)
    {
        System.Drawing.Bitmap @as = f as System.Drawing.Bitmap;
        // Any value that is not a Bitmap throws here, not only null.
        bool @do = @as == null;
        if (@do)
        {
            throw new System.ArgumentNullException("bitmap");
        }
        System.Drawing.Rectangle @is = new(0, 0, @as.Width, @as.Height);
        var by = @as.LockBits(@is, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        object @in;
        try
        {
            // Four bytes per pixel, so a 50 by 50 bitmap needs 10,000 bytes, which equals stride
            // times height for this format.
            int @if = @is.Width * @is.Height * 4;
            @in = BitmapSource.Create(@as.Width, @as.Height, @as.HorizontalResolution, @as.VerticalResolution, System.Windows.Media.PixelFormats.Bgra32, default(BitmapPalette), by.Scan0, @if, by.Stride);
        }
        finally
        {
            // Unlocking in finally releases the bitmap even when Create throws.
            @as.UnlockBits(by);
        }
        return @in;
    }
    public object ConvertBack(object f, System.Type t, object x, CultureInfo y)
    {
        throw new System.NotSupportedException();
    }
}
