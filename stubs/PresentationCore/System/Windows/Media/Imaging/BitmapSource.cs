// Stand-in for WPF's PresentationCore under Mono: a bitmap image; it decodes nothing.
namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
    }
}
