// Stand-in for the host (Revit API): a list of faces.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FaceArray : IEnumerable
    {
        private readonly List<Face> _faces = new List<Face>();

        public void Append(Face face) => _faces.Add(face);

        public IEnumerator GetEnumerator() => _faces.GetEnumerator();

        public bool IsEmpty => _faces.Count == 0;

        public int Size => _faces.Count;

        public Face get_Item(int index) => _faces[index];
    }
}
