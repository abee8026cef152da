// Stand-in for the host (Revit API): a vertex with a position.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.DirectContext3D
{
    public class VertexPosition : Vertex
    {
        public VertexPosition(XYZ position)
        {
            Position = position;
        }

        public static int GetSizeInFloats() => 3;
    }
}
