// Stand-in for WPF's PresentationCore under Mono: a bitmap that keeps the address or stream it is given and decodes nothing.
using System.IO;

namespace System.Windows.Media.Imaging
{
    public sealed class BitmapImage : BitmapSource
    {
        public BitmapImage()
        {
        }

        public BitmapImage(Uri uriSource)
        {
            if (uriSource == null)
                throw new ArgumentNullException(nameof(uriSource));
            UriSource = uriSource;
        }

        public BitmapCacheOption CacheOption { get; set; }

        public Stream StreamSource { get; set; }

        public Uri UriSource { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            if (UriSource == null && StreamSource == null)
                throw new InvalidOperationException("Property 'UriSource' or property 'StreamSource' must be set.");
        }
    }
}
