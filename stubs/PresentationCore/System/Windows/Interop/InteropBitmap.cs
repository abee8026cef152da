// Stand-in for WPF's PresentationCore under Mono: an image made of a GDI bitmap handle, which it keeps.
using System.Windows.Media.Imaging;

namespace System.Windows.Interop
{
    public sealed class InteropBitmap : BitmapSource
    {
        internal InteropBitmap(IntPtr bitmap)
        {
            Handle = bitmap;
        }

        internal IntPtr Handle { get; }
    }
}
