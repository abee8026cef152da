// Stand-in for the host (Revit API): the edge loops of a face.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class EdgeArrayArray : List<EdgeArray>
    {
        public int Size => Count;

        public void Append(EdgeArray loop) => Add(loop);
    }
}
