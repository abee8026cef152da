// Stand-in for the host (Revit API): a vertex with a position and a normal.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.DirectContext3D
{
    public class VertexPositionNormal : Vertex
    {
        public VertexPositionNormal(XYZ position, XYZ normal)
        {
            Position = position;
            Normal = normal;
        }

        public static int GetSizeInFloats() => 6;

        public XYZ Normal { get; set; }
    }
}
