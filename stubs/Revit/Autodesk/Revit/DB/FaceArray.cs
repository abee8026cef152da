// Stand-in for the host (Revit API): a list of faces.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FaceArray : IEnumerable<Face>
    {
        private readonly List<Face> _faces = new List<Face>();

        public void Append(Face face) => _faces.Add(face);

        public IEnumerator<Face> GetEnumerator() => _faces.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public int Size => _faces.Count;
    }
}
