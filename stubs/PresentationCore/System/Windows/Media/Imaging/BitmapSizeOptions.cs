// Stand-in for WPF's PresentationCore under Mono: the size an image is made in; empty options keep the bitmap's own size.
namespace System.Windows.Media.Imaging
{
    public class BitmapSizeOptions
    {
        private BitmapSizeOptions()
        {
        }

        public static BitmapSizeOptions FromEmptyOptions() => new BitmapSizeOptions();
    }
}
