// Stand-in for WPF's PresentationCore under Mono: the base of every image.
namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }
}
