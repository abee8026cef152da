// Stand-in for the host (Revit API): a list of detail curves.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class DetailCurveArray : IEnumerable<DetailCurve>
    {
        private readonly List<DetailCurve> _curves = new List<DetailCurve>();

        public void Append(DetailCurve curve) => _curves.Add(curve);

        public IEnumerator<DetailCurve> GetEnumerator() => _curves.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public int Size => _curves.Count;
    }
}
