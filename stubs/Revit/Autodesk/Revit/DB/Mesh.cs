// Stand-in for the host (Revit API): a triangle mesh.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class Mesh : GeometryObject
    {
        public int NumTriangles => 0;
        public IList<XYZ> Vertices { get; } = new List<XYZ>();
    }
}
