// Stand-in for WPF's PresentationCore under Mono: an encoder of frames; it writes the encoded stream its first frame's bitmap was read from (it decodes and re-encodes nothing).
using System.Collections.Generic;
using System.IO;

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapEncoder
    {
        public IList<BitmapFrame> Frames { get; } = new List<BitmapFrame>();

        public void Save(Stream stream)
        {
            if (Frames.Count == 0 || !(Frames[0].Source is BitmapImage image) || image.StreamSource == null)
                throw new InvalidOperationException("The stand-in encodes only a bitmap read from a stream.");
            image.StreamSource.Position = 0;
            image.StreamSource.CopyTo(stream);
        }
    }
}
