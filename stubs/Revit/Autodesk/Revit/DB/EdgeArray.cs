// Stand-in for the host (Revit API): the edges of one loop of a face.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class EdgeArray : List<Edge>
    {
        public int Size => Count;

        public bool IsEmpty => Count == 0;

        public void Append(Edge edge) => Add(edge);
    }
}
