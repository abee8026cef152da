// Stand-in for the host (Revit API): a list of model curves.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ModelCurveArray : IEnumerable<ModelCurve>
    {
        private readonly List<ModelCurve> _curves = new List<ModelCurve>();

        public void Append(ModelCurve curve) => _curves.Add(curve);

        public IEnumerator<ModelCurve> GetEnumerator() => _curves.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public int Size => _curves.Count;
    }
}
