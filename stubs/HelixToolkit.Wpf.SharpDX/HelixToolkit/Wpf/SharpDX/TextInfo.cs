// HelixToolkit.Wpf.SharpDX stand-in: a text of a billboard: the text, where it stands and its angle.
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public class TextInfo
    {
        public TextInfo()
        {
        }

        public TextInfo(string text, Vector3 origin)
        {
            Text = text;
            Origin = origin;
        }

        public float Angle { get; set; }

        public Vector3 Origin { get; set; }

        public string Text { get; set; }
    }
}
