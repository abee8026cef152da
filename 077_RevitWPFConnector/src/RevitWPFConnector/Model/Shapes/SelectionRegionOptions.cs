/*
 * Holds display settings for SelectionRegion; by default faces are off, the fill is opaque red and
 * the outline is black at 0.35.
 */
using System.Windows.Media;
using SharpDX;
using Color = System.Windows.Media.Color;

namespace RevitWPFConnector.Model.Shapes
{
    public class SelectionRegionOptions
    {
        public bool FillFaces;
        public Color4 FaceColor = new Color4(1, 0, 0, 1);
        public Color LineColor = Colors.Black;
        public double LineThickness = 0.35;
    }
}
