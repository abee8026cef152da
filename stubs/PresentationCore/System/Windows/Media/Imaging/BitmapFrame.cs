// Stand-in for WPF's PresentationCore under Mono: a frame of an encoded picture, keeping the bitmap it is made from.
namespace System.Windows.Media.Imaging
{
    public sealed class BitmapFrame : BitmapSource
    {
        private BitmapFrame(BitmapSource source)
        {
            Source = source;
        }

        public static BitmapFrame Create(BitmapSource source) => new BitmapFrame(source);

        internal BitmapSource Source { get; }
    }
}
