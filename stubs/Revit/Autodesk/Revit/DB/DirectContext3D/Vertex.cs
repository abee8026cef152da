// Stand-in for the host (Revit API): the base of the vertex kinds.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.DirectContext3D
{
    public abstract class Vertex
    {
        public XYZ Position { get; set; }
    }
}
