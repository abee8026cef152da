/*
 * Holds settings for extruded region display; by default faces are unfilled, the face color is
 * opaque white and lines are black at 0.35.
 */
using System.Windows.Media;
using SharpDX;
using Color = System.Windows.Media.Color;

namespace RevitWPFConnector.Model.Shapes
{
    public class RegionExtrudeOptions
    {
        public bool FillFaces;
        public Color4 FaceColor = new Color4(1, 1, 1, 1);
        public Color LineColor = Colors.Black;
        public double LineThickness = 0.35;
        public float MinEdgeLength = 0.01f;
    }
}
