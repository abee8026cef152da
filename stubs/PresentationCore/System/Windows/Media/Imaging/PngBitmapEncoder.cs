// Stand-in for WPF's PresentationCore under Mono: the PNG encoder (see BitmapEncoder).
namespace System.Windows.Media.Imaging
{
    public sealed class PngBitmapEncoder : BitmapEncoder
    {
    }
}
