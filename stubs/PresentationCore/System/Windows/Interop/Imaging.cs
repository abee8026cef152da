// Stand-in for WPF's PresentationCore under Mono: makes an image of a GDI bitmap handle; the image keeps the handle and decodes nothing.
using System.Windows.Media.Imaging;

namespace System.Windows.Interop
{
    public static class Imaging
    {
        public static BitmapSource CreateBitmapSourceFromHBitmap(IntPtr bitmap, IntPtr palette, Int32Rect sourceRect, BitmapSizeOptions sizeOptions)
        {
            if (bitmap == IntPtr.Zero)
                throw new ArgumentNullException(nameof(bitmap));
            return new InteropBitmap(bitmap);
        }
    }
}
