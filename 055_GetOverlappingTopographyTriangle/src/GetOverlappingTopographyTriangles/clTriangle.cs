using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace GetOverlappingTopographyTriangles
{
    /// <summary>
    /// A topography triangle as its three edges, each starting at one corner of the triangle.
    /// </summary>
    public class clTriangle
    {
        public List<Line> listCurve = new List<Line>();

        public clTriangle(Document doc, MeshTriangle triangle)
        {
            for (int i = 0; i < 3; i++)
                listCurve.Add(Line.CreateBound(triangle.get_Vertex(i), triangle.get_Vertex((i + 1) % 3)));
        }
    }
}
