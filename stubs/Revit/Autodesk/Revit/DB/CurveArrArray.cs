// Stand-in for the host (Revit API): a list of curve lists (the loops of a sketch).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CurveArrArray : System.Collections.IEnumerable
    {
        private readonly List<CurveArray> _arrays = new List<CurveArray>();

        public void Append(CurveArray curves) => _arrays.Add(curves);

        public System.Collections.IEnumerator GetEnumerator() => _arrays.GetEnumerator();

        public int Size => _arrays.Count;
    }
}
