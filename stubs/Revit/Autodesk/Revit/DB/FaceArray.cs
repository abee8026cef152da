// Stand-in for the host (Revit API): the faces of a solid.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FaceArray : List<Face>
    {
        public void Append(Face face) => Add(face);

        public bool IsEmpty => Count == 0;

        public int Size => Count;

        public Face get_Item(int index) => this[index];
    }
}
