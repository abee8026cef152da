// Stand-in for the host (Revit API): a list of curves.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CurveArray : System.Collections.IEnumerable
    {
        private readonly List<Curve> _curves = new List<Curve>();

        public void Append(Curve curve) => _curves.Add(curve);

        public System.Collections.IEnumerator GetEnumerator() => _curves.GetEnumerator();

        public bool IsEmpty => _curves.Count == 0;

        public int Size => _curves.Count;

        [System.Runtime.CompilerServices.IndexerName("Curves")]
        public Curve this[int index] => _curves[index];

        public Curve get_Item(int index) => _curves[index];
    }
}
