// Stand-in for the host (Revit API): a mesh of triangles, held as its vertices.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class Mesh : GeometryObject
    {
        public Mesh(IList<XYZ> vertices)
        {
            Vertices = vertices;
        }

        public int NumTriangles => Vertices.Count / 3;

        public IList<XYZ> Vertices { get; }
    }
}
