// Stand-in for the host (Revit API): a vertex with a position, a normal and a colour.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.DirectContext3D
{
    public class VertexPositionNormalColored : Vertex
    {
        public VertexPositionNormalColored(XYZ position, XYZ normal, ColorWithTransparency color)
        {
            Position = position;
            Normal = normal;
            Color = color;
        }

        public ColorWithTransparency Color { get; set; }

        public static int GetSizeInFloats() => 7;

        public XYZ Normal { get; set; }
    }
}
