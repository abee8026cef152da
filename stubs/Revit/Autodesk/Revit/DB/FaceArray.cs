// Stand-in for the host (Revit API): the faces of a solid.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FaceArray : IEnumerable<Face>
    {
        private readonly List<Face> _faces;

        public FaceArray(IEnumerable<Face> faces)
        {
            _faces = faces.ToList();
        }

        public IEnumerator<Face> GetEnumerator() => _faces.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public bool IsEmpty => _faces.Count == 0;

        public int Size => _faces.Count;
    }
}
