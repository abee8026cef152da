// Stand-in for the host (Revit API): a vertex with a position and a colour.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.DirectContext3D
{
    public class VertexPositionColored : Vertex
    {
        public VertexPositionColored(XYZ position, ColorWithTransparency color)
        {
            Position = position;
            Color = color;
        }

        public ColorWithTransparency Color { get; set; }

        public static int GetSizeInFloats() => 4;
    }
}
